/*
 * Tests MainModel's lookups by id, the wraparound between boards and the two mail actions. Each
 * test starts from the empty store that StoreTest leaves, where LoadFromFile fills the four sample
 * boards, so fixed indexes such as Boards[2].Notes[3] exist. The EmailComposeTask stub's Show
 * prints the message to standard output, so Mail captures that output for checking.
 */
using System;
using System.IO;
using Xunit;

namespace Taskboard.Tests
{
    public class MainModelTests : StoreTest
    {
        [Fact]
        public void BoardsAndNotesAreFoundById()
        {
            model.LoadFromFile();
            var note = model.Boards[2].Notes[3];

            Assert.Same(model.Boards[1], model.GetBoardById(model.Boards[1].Id));
            Assert.Same(note, model.GetNoteById(note.Id));
            // Unknown ids give null rather than throwing.
            Assert.Null(model.GetBoardById("missing"));
            Assert.Null(model.GetNoteById("missing"));
        }

        [Fact]
        public void NextAndPreviousBoardsWrapAtBothEnds()
        {
            model.LoadFromFile();
            var boards = model.Boards;

            Assert.Same(boards[1], model.GetNextBoard(boards[0]));
            // With four boards, the board after the last one (index 3) is the first, and the board
            // before the first is the last.
            Assert.Same(boards[0], model.GetNextBoard(boards[3]));
            Assert.Same(boards[2], model.GetPrevBoard(boards[3]));
            Assert.Same(boards[3], model.GetPrevBoard(boards[0]));
        }

        static string Mail(Action compose)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                compose();
            }
            finally
            {
                // This is restored in finally so that a failing action does not leave later tests
                // writing into this StringWriter.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void EmailXmlSendsTheBoardsWithoutDrawerNotes()
        {
            model.LoadFromFile();
            // Putting the first note of the first board into the Done drawer should keep its text,
            // checked below, out of the mail.
            model.Boards[0].Notes[0].Drawer = NoteModel.DRAWER_DONE;

            var mail = Mail(SampleDataLoader.EmailXml);

            Assert.StartsWith("To: feedback@mail.example" + Environment.NewLine + "Subject: XML" + Environment.NewLine, mail);
            Assert.Contains("<Board id=\"" + model.Boards[2].Id + "\" title=\"Groceries\">", mail);
            Assert.Contains("<Text>Drop notes to trash</Text>", mail);
            Assert.DoesNotContain("Double-tap the board surface", mail);
        }

        [Fact]
        public void EmailLogSendsEveryLoggedLineToSupport()
        {
            var log = WP7Utils.Log.GetInstance();
            // The log is switched to File before logging; the finally block sets Console again and
            // closes the log so that later tests start from that state.
            log.LogTo = WP7Utils.Log.To.File;
            try
            {
                WP7Utils.Log.LogTrace("first line");
                WP7Utils.Log.LogError("second line");
                var mail = Mail(WP7Utils.Log.GetInstance().EmailLog);

                Assert.StartsWith("To: support@stickynotes.example" + Environment.NewLine + "Subject: application.log" + Environment.NewLine, mail);
                Assert.Contains("Trace: first line", mail);
                Assert.Contains("Error: second line", mail);

                // The second mail must still hold the first two lines, so mailing the log does not
                // empty it.
                WP7Utils.Log.LogTrace("third line");
                mail = Mail(WP7Utils.Log.GetInstance().EmailLog);

                Assert.Contains("first line", mail);
                Assert.Contains("second line", mail);
                Assert.Contains("third line", mail);
            }
            finally
            {
                log.LogTo = WP7Utils.Log.To.Console;
                log.Close();
            }
        }
    }
}
