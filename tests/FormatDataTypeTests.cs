/*
 * Opens the Format Data Type form on a logging function, picks a type and units, and checks the
 * converted data, the saved units and the derived site that reads the function. A theory then
 * checks single conversions through DataUnitsType.Convert.
 */
using System.Linq;
using System.Windows.Forms;
using DalleRex.BrowseControl;
using DalleRex.CommonData;
using Xunit;

namespace BrowseControl.Tests
{
    /// <summary>
    /// Format Data Type converts a logging function's data to a new type and units.
    /// </summary>
    public class FormatDataTypeTests
    {
        /// <summary>
        /// Returns null when the menu opened no form, as happens for a function without data.
        /// </summary>
        private static FormatDataTypeForm Open(Session s, params string[] path)
        {
            s.Click(s.Node(path));
            s.MenuClick("Format Data Type");
            return Application.OpenForms.OfType<FormatDataTypeForm>().SingleOrDefault();
        }

        private static double[] Values(Session s, params string[] path)
        {
            return s.DataBase.GetLoggedData((PWObject)s.Node(path).Tag).Data.Values.ToArray();
        }

        [Fact]
        public void ConvertsFlowToCubicMetresPerHourAndReSavesTheDerivedSite()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                {
                    // Inlet/Flow holds 2 and 3 in l/s. One l/s is 3.6 m3/h, so the data becomes
                    // 7.2 and 10.8.
                    FormatDataTypeForm form = Open(s, "Database", "North", "Inlet", "Flow");
                    ComboBox units = Ui.Get<ComboBox>(form, "cboNewUnits");
                    Assert.Equal(new object[] { "l/min", "l/s", "m3/h" }, units.Items.Cast<object>().Select(u => (object)u.ToString()).ToArray());
                    Assert.Equal("l/s", Ui.Get<ComboBox>(form, "cboCurrentUnits").Text);
                    units.Text = "m3/h";
                    Ui.Get<Button>(form, "btnOK").PerformClick();
                    Ui.Pump();
                    // For Total, Hilltop's 1 and 1.5 become 3.6 and 5.4, giving 7.2 + 3.6 = 10.8
                    // and 10.8 + 5.4 = 16.2, rounded to six places against floating-point error.
                    Assert.Equal(new[] { 7.2, 10.8 }, Values(s, "Database", "North", "Inlet", "Flow"));
                    // The derived site reads both sources in the units of the first, Inlet.
                    Assert.Equal(new[] { 10.8, 16.2 }, Values(s, "Database", "South", "Total", "Flow").Select(v => System.Math.Round(v, 6)).ToArray());
                    // After Restart, both the units and the values are read back from the file.
                    s.Restart();
                    LoggingFunction flow = s.DataBase.GetLoggedData((PWObject)s.Node("Database", "North", "Inlet", "Flow").Tag);
                    Assert.Equal("m3/h", flow.DataUnits.ToString());
                    Assert.Equal(new[] { 7.2, 10.8 }, flow.Data.Values.ToArray());
                }
            });
        }

        [Fact]
        public void CancelChangesNothingAndNoDataGivesTheMessage()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                using (Dialogs d = new Dialogs())
                {
                    FormatDataTypeForm form = Open(s, "Database", "North", "Inlet", "Flow");
                    // Choosing Pressure refills the units list. Cancel then leaves the data at 2
                    // and 3.
                    Ui.Get<ComboBox>(form, "cboNewType").Text = "Pressure";
                    Assert.Equal(new object[] { "bar", "kPa", "m" }, Ui.Get<ComboBox>(form, "cboNewUnits").Items.Cast<object>().Select(u => (object)u.ToString()).ToArray());
                    Ui.Get<Button>(form, "btnCancel").PerformClick();
                    Assert.Equal(new[] { 2.0, 3 }, Values(s, "Database", "North", "Inlet", "Flow"));
                    // A logging function with no data is added straight to the database, and Pump
                    // runs before Open looks for its node.
                    s.DataBase.AddPWObject("Empty", ObjectType.LoggingFunctions, (PWObject)s.Node("Database", "North", "Inlet").Tag);
                    Ui.Pump();
                    Assert.Null(Open(s, "Database", "North", "Inlet", "Empty"));
                    Assert.Equal(new[] { "No suitable data found" }, d.Messages);
                }
            });
        }

        [Theory]
        [InlineData(LoggingFunctionEnum.Flow, DataUnitsEnum.LitresPerSecond, DataUnitsEnum.CubicMetresPerHour, 2, 7.2)]
        [InlineData(LoggingFunctionEnum.Flow, DataUnitsEnum.CubicMetresPerHour, DataUnitsEnum.LitresPerMinute, 3.6, 60)]
        [InlineData(LoggingFunctionEnum.Pressure, DataUnitsEnum.Metres, DataUnitsEnum.Bar, 10, 0.980665)]
        [InlineData(LoggingFunctionEnum.Pressure, DataUnitsEnum.Bar, DataUnitsEnum.KiloPascal, 1, 100)]
        [InlineData(LoggingFunctionEnum.Level, DataUnitsEnum.Metres, DataUnitsEnum.Millimetres, 1.5, 1500)]
        [InlineData(LoggingFunctionEnum.Volume, DataUnitsEnum.Litres, DataUnitsEnum.CubicMetres, 2500, 2.5)]
        [InlineData(LoggingFunctionEnum.Flow, DataUnitsEnum.Metres, DataUnitsEnum.LitresPerSecond, 4, 4)]
        public void UnitsConvertByTheirFactors(LoggingFunctionEnum type, DataUnitsEnum from, DataUnitsEnum to, double value, double expected)
        {
            // Each row converts a value between two units for the given type and compares the
            // result to nine decimal places. For example, 2 l/s is 7.2 m3/h, 3.6 m3/h is 60 l/min,
            // and 10 m is 0.980665 bar. Metres given for a flow leave 4 unchanged.
            Assert.Equal(expected, new DataUnitsType(from).Convert(value, new DataUnitsType(to), type), 9);
        }
    }
}
