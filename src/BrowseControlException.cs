#region Using Directives

using System;

using DalleRex.CommonData;

#endregion // Using Directives

namespace DalleRex.BrowseControl
{
	/// <summary>
	/// Exception class
	/// </summary>
	public class BrowseControlException : ApplicationException
	{
		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="strMessage"></param>
		public BrowseControlException(string strMessage): 
			base(strMessage)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="strMessage"></param>
		/// <param name="innerException"></param>
		public BrowseControlException(string strMessage, Exception innerException):
			base(strMessage, innerException)
		{            
		}
		#endregion // Constructors
	}
}
