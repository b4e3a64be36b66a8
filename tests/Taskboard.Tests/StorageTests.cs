/*
 * Tests how MainModel saves to and loads from the isolated store. The cases are the sample boards
 * filled on first start, a save followed by a reload, the fallback to backups when files are
 * damaged, and the limits applied to drawer notes and empty notes.
 */
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using Xunit;

namespace Taskboard.Tests
{
    public class StorageTests : StoreTest
    {
        /// <summary>
        /// Overwrites a store file with the given text; the tests use it to damage a saved file.
        /// </summary>
        static void WriteFile(string name, string text)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new System.IO.StreamWriter(store.OpenFile(name, System.IO.FileMode.Create)))
            {
                writer.Write(text);
            }
        }

        [Fact]
        public void FirstStartFillsTheSampleBoards()
        {
            model.LoadFromFile();

            Assert.Equal(new[] { "Personal", "Work", "Groceries", "Shopping" }, model.Boards.Select(b => b.Title));
            Assert.Equal(new[] { 5, 0, 9, 0 }, model.Boards.Select(b => b.Notes.Count));
            var palette = NoteModel.GetSupportedColors();
            Assert.Equal("Double-tap the board surface to create a note", model.Boards[0].Notes[0].Text);
            // The sample notes take their colours from the palette, here at indexes 1 and 2.
            Assert.Equal(palette[1].ToString(), model.Boards[0].Notes[0].BackgroundColor);
            Assert.Equal(palette[2].ToString(), model.Boards[2].Notes[2].BackgroundColor);
        }

        [Fact]
        public void SavedBoardsAndNotesLoadBack()
        {
            model.LoadFromFile();
            var note = model.Boards[0].Notes[1];
            note.Drawer = NoteModel.DRAWER_LATER;
            note.Position = new Point(12.5, 40);
            // The note's XML is captured before saving so that the reloaded note can be compared
            // with it, drawer and position included.
            var saved = note.ToXml().ToString();
            var boardId = model.Boards[0].Id;
            model.SaveToFile();

            // Clearing the boards means that everything checked below comes from the saved files.
            model.Boards.Clear();
            model.LoadFromFile();

            Assert.Equal(boardId, model.Boards[0].Id);
            Assert.Equal(new[] { "Personal", "Work", "Groceries", "Shopping" }, model.Boards.Select(b => b.Title));
            Assert.Equal(new[] { 5, 0, 9, 0 }, model.Boards.Select(b => b.Notes.Count));
            Assert.Equal(saved, model.GetNoteById(note.Id).ToXml().ToString());
        }

        [Fact]
        public void DamagedFilesFallBackToTheirBackups()
        {
            model.LoadFromFile();
            var boardId = model.Boards[0].Id;
            model.SaveToFile();

            // An unclosed element makes boards.xml unreadable, yet the test expects all four
            // boards back from the backup.
            WriteFile("boards.xml", "<root><BoardModel>");
            model.LoadFromFile();
            // The boards are read now, their notes only on first use of Notes.
            WriteFile("Notes_+" + boardId + ".xml", "not xml");

            Assert.Equal(4, model.Boards.Count);
            // The five notes come back even though their file was damaged after LoadFromFile, so
            // the notes file also has a backup.
            Assert.Equal(5, model.GetBoardById(boardId).Notes.Count);
            Assert.Equal("Double-tap the board surface to create a note", model.GetBoardById(boardId).Notes[0].Text);
        }

        [Fact]
        public void SavingKeepsTheNewestDrawerNotesAndLoadingDropsEmptyNotes()
        {
            var board = new BoardModel("Limits");
            model.Boards.Add(board);
            var start = new System.DateTime(2020, 1, 1);
            foreach (var limit in new[] { new { Drawer = "Trash", Count = 15 }, new { Drawer = "Later", Count = 500 }, new { Drawer = "Done", Count = 50 } })
            {
                // The loop runs Count + 1 times, for example 16 trash notes, one more than the 15
                // that the load is expected to leave.
                for (int i = 0; i <= limit.Count; i++)
                {
                    board.Notes.Add(new NoteModel { Text = limit.Drawer + i, Drawer = limit.Drawer });
                    // Each later minute makes a note newer, so the note with index 0 is the oldest
                    // in its drawer and is the one expected to be dropped.
                    board.Notes.Last().DateModified = start.AddMinutes(i);
                }
            }
            board.Notes.Add(new NoteModel { Text = "on the board" });
            // A note with empty text is expected to be gone after loading.
            board.Notes.Add(new NoteModel { Text = "" });
            model.SaveToFile();

            model.LoadFromFile();
            var loaded = model.GetBoardById(board.Id);

            Assert.Equal(15, loaded.GetNotesFromDrawer("Trash").Count());
            Assert.Equal(500, loaded.GetNotesFromDrawer("Later").Count());
            Assert.Equal(50, loaded.GetNotesFromDrawer("Done").Count());
            Assert.DoesNotContain(loaded.Notes, n => n.Text == "Trash0" || n.Text == "Later0" || n.Text == "Done0");
            Assert.Equal(new[] { "on the board" }, loaded.GetNotesFromDrawer(null).Select(n => n.Text));
        }
    }
}
