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
            Assert.Null(model.GetBoardById("missing"));
            Assert.Null(model.GetNoteById("missing"));
        }

        [Fact]
        public void NextAndPreviousBoardsWrapAtBothEnds()
        {
            model.LoadFromFile();
            var boards = model.Boards;

            Assert.Same(boards[1], model.GetNextBoard(boards[0]));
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
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void EmailXmlSendsTheBoardsWithoutDrawerNotes()
        {
            model.LoadFromFile();
            model.Boards[0].Notes[0].Drawer = NoteModel.DRAWER_DONE;

            var mail = Mail(SampleDataLoader.EmailXml);

            Assert.StartsWith("To: feedback@mail.example" + Environment.NewLine + "Subject: XML" + Environment.NewLine, mail);
            Assert.Contains("<Board id=\"" + model.Boards[2].Id + "\" title=\"Groceries\">", mail);
            Assert.Contains("<Text>Drop notes to trash</Text>", mail);
            Assert.DoesNotContain("Double-tap the board surface", mail);
        }

        [Fact]
        public void EmailLogSendsTheLogToSupport()
        {
            var mail = Mail(WP7Utils.Log.GetInstance().EmailLog);

            Assert.Equal("To: support@stickynotes.example" + Environment.NewLine + "Subject: application.log" + Environment.NewLine
                + Environment.NewLine + Environment.NewLine, mail);
        }
    }
}
