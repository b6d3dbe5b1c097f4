/*
 * Checks rules the database's edits rest on: which names are legal and which moves are allowed.
 * Also checks that changes made straight through DataBase reach the tree. The move and change
 * tests run on the shared UI thread with a Session over the standard file. After each change they
 * pump messages, so posted tree updates run before the tree is read.
 */
using System.Linq;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.DataBaseLibrary.DynamicGroups;
using Xunit;

namespace BrowseControl.Tests
{
    /// <summary>
    /// The rules the edits of the database rest on, and changes made through it by other parts
    /// showing in the tree.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// IsLegalPWObjectName trims the name in place through ref, so "  North 2 " becomes "North
        /// 2". An empty name is refused, and so is a name holding /, ?, @ or !.
        /// </summary>
        [Theory]
        [InlineData("  North 2 ", true, "North 2")]
        [InlineData("", false, "")]
        [InlineData("A/B", false, "A/B")]
        [InlineData("Who?", false, "Who?")]
        [InlineData("a@b", false, "a@b")]
        [InlineData("Yes!", false, "Yes!")]
        public void NamesAreTrimmedAndRefusedWithIllegalCharacters(string name, bool legal, string trimmed)
        {
            Assert.Equal(legal, DataBase.IsLegalPWObjectName(ref name));
            Assert.Equal(trimmed, name);
        }

        /// <summary>
        /// Allowed: a site into another group or a subgroup, and a subgroup to the root. Refused:
        /// Inlet into its current parent, a group into itself or its own subtree, anything into a
        /// site, a site's first child, and the root itself.
        /// </summary>
        [Fact]
        public void ObjectsMoveOnlyIntoContainersOutsideTheirOwnSubtree()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                {
                    DataBase db = s.DataBase;
                    PWObject north = db.FindObject("North", ObjectType.Group, null, false);
                    PWObject hills = db.FindObject("Hills", ObjectType.SubGroup, null, false);
                    PWObject inlet = db.FindObject("Inlet", ObjectType.Sites, null, false);
                    PWObject south = db.FindObject("South", ObjectType.Group, null, false);
                    Assert.True(db.CanMoveObject(inlet, south));
                    Assert.True(db.CanMoveObject(inlet, hills));
                    Assert.True(db.CanMoveObject(hills, db.RootPWObject));
                    Assert.False(db.CanMoveObject(inlet, north));
                    Assert.False(db.CanMoveObject(north, hills));
                    Assert.False(db.CanMoveObject(north, north));
                    Assert.False(db.CanMoveObject(south, inlet));
                    Assert.False(db.CanMoveObject(inlet.Children[0], south));
                    Assert.False(db.CanMoveObject(db.RootPWObject, south));
                }
            });
        }

        [Fact]
        public void ChangesMadeThroughTheDatabaseShowInTheTree()
        {
            Ui.Run(() =>
            {
                using (Session s = new Session())
                {
                    DataBase db = s.DataBase;
                    PWObject south = db.FindObject("South", ObjectType.Group, null, false);
                    // AddPWObject returns the new object, so it can be the parent of the next add.
                    PWObject site = db.AddPWObject("Outlet", ObjectType.Sites, south);
                    db.AddPWObject("Flow", ObjectType.LoggingFunctions, site);
                    Ui.Pump();
                    Assert.Equal(new[] { "Flow" }, Session.Texts(s.Node("Database", "South", "Outlet")));
                    db.RenamePWObject(site, "Outfall");
                    db.MovePWObject(site, db.FindObject("North", ObjectType.Group, null, false), false);
                    Ui.Pump();
                    Assert.NotNull(s.Node("Database", "North", "Outfall", "Flow"));
                    // The config is fetched, edited and accepted before SetConfigData; the site's
                    // tooltip then shows the new serial number.
                    LoggerConfig config = db.GetConfigData(site, true);
                    config.SerialNumber = "S-9";
                    config.AcceptChanges();
                    db.SetConfigData(config);
                    Ui.Pump();
                    Assert.Equal("Serial number: S-9", s.Node("Database", "North", "Outfall").ToolTipText);
                    // The views are replaced as a whole, using a deep copy of the first one. They
                    // are passed in as Loggers then Empty but shown as Empty then Loggers.
                    DynamicGroup view = db.Views[0].DeepCopy();
                    view.Name = "Loggers";
                    db.UpdateViews(new System.Collections.Generic.List<DynamicGroup> { view, new DynamicGroup("Empty") });
                    Ui.Pump();
                    Assert.Equal(new[] { "Empty", "Loggers" }, Session.Texts(s.Node("Views")));
                    db.RemovePWObject(site);
                    Ui.Pump();
                    Assert.Null(s.Node("Database", "North", "Outfall"));
                }
            });
        }
    }
}
