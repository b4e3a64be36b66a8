/*
 * Tests NoteModel's colour handling against the palette from GetSupportedColors, as well as
 * BoardModel's drawers, restore, removal and drawer-change event. The colour tests depend on the
 * DefaultColorIndex setting, which setting a note's colour updates and each new note reads. The
 * setting lives in the stub's static settings instance, so it is kept from one test to the next.
 */
using System.IO.IsolatedStorage;
using System.Linq;
using Xunit;

namespace Taskboard.Tests
{
    public class NoteTests : StoreTest
    {
        static readonly System.Collections.Generic.List<System.Windows.Media.Color> palette = NoteModel.GetSupportedColors();

        [Fact]
        public void PaletteColourRoundTripsThroughXml()
        {
            var note = new NoteModel { Text = "a", BackgroundColor = palette[2].ToString() };
            // The initializer above has already set the index to 2; resetting it to 0 lets the
            // last check tell whether FromXml changed it.
            IsolatedStorageSettings.ApplicationSettings["DefaultColorIndex"] = 0;

            var copy = new NoteModel();
            copy.FromXml(note.ToXml());

            Assert.Equal(palette[2].ToString(), copy.BackgroundColor);
            // Loading a note does not change the colour of the next new note.
            Assert.Equal(palette[0].ToString(), new NoteModel().BackgroundColor);
        }

        [Fact]
        public void NewNoteTakesTheLastChosenColour()
        {
            new NoteModel().BackgroundColor = palette[3].ToString();

            Assert.Equal(palette[3].ToString(), new NoteModel().BackgroundColor);
            // The setting holds the palette index as an int, not the colour string.
            Assert.Equal(3, IsolatedStorageSettings.ApplicationSettings["DefaultColorIndex"]);
        }

        [Fact]
        public void ColourOutsideThePaletteKeepsTheIndex()
        {
            var note = new NoteModel { BackgroundColor = palette[2].ToString() };

            // A colour that is not in the palette is expected to be ignored, leaving the earlier
            // colour in place.
            note.BackgroundColor = "#FF000000";

            Assert.Equal(palette[2].ToString(), note.BackgroundColor);
        }

        [Fact]
        public void DrawersListRestoreAndRemoveNotes()
        {
            var board = new BoardModel("Drawers");
            var older = new NoteModel { Text = "older", Drawer = "Done" };
            var newer = new NoteModel { Text = "newer", Drawer = "Done" };
            var later = new NoteModel { Text = "later", Drawer = "Later" };
            older.DateModified = new System.DateTime(2020, 1, 1);
            newer.DateModified = new System.DateTime(2021, 1, 1);
            board.Notes.Add(older);
            board.Notes.Add(newer);
            board.Notes.Add(later);

            // Drawer notes come back newest first by DateModified, and the note in the Later
            // drawer is left out.
            Assert.Equal(new[] { newer, older }, board.GetNotesFromDrawer("Done"));

            older.Selected = true;
            board.RestoreSelectedNotes();
            Assert.Null(older.Drawer);
            // A restored note is expected to land within x 0 to 299 and y 0 to 499.
            Assert.InRange(older.Position.X, 0, 299);
            Assert.InRange(older.Position.Y, 0, 499);
            Assert.Equal("Done", newer.Drawer);

            // The older note is still selected after the restore, so it is the one removed, and
            // the remaining notes keep their order.
            board.RemoveSelectedNotes();
            Assert.Equal(new[] { newer, later }, board.Notes);

            newer.Remove();
            Assert.Equal(new[] { later }, board.Notes);
            // Calling Remove on a note takes it off its board and clears its Parent.
            Assert.Null(newer.Parent);
        }

        [Fact]
        public void NoteDrawerChangedIsRaisedForADrawerChangeOnly()
        {
            var board = new BoardModel("Events");
            var note = new NoteModel { Text = "a" };
            board.Notes.Add(note);
            var raised = new System.Collections.Generic.List<NoteModel>();
            board.NoteDrawerChanged += raised.Add;

            note.Text = "b";
            note.Position = new System.Windows.Point(1, 2);
            // Only this drawer change should raise the event, and only once, with the note itself.
            note.Drawer = NoteModel.DRAWER_TRASH;

            Assert.Equal(new[] { note }, raised);
        }
    }
}
