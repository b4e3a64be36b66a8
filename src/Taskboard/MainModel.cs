/*
 * Holds the app's list of boards as one shared instance and stores it as XML in isolated storage.
 * Saving writes the whole list to a main file and then to a backup copy. It then lets each changed
 * board save its own notes. Loading tries the main file, then the backup, and falls back to sample
 * data when neither can be read. Lookups by id scan the boards, and the notes inside each board,
 * in order and return the first match or null. Moving to the next or previous board wraps around
 * the ends of the list.
 */
using WP7Utils;
using System;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using System.Linq;

namespace Taskboard
{
    public class MainModel : WP7Utils.ViewModelBase
    {
        /// <summary>
        /// Readonly so the collection that views bind to is never replaced; FromXml clears and
        /// refills this same object instead.
        /// </summary>
        private readonly ObservableCollection<BoardModel> boards = new ObservableCollection<BoardModel>();

        private const string MainFileName = "boards.xml";
        private const string BackupFileName = "boards.xml.bak";
        private static MainModel _instance;



        public static MainModel GetInstance()
        {
            _instance = _instance ?? new MainModel();
            return _instance;

        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so each save replaces the old contents in
        /// full.
        /// </summary>
        private void SaveToFile(string filename)
        {
            XDocument xDoc = this.ToXml();
            using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = new IsolatedStorageFileStream(filename, System.IO.FileMode.Create, isoStore))
            {
                xDoc.Save(stream);
            }
        }

        public void SaveToFile()
        {
            // Settings are saved outside the try block, so an exception here is not caught by the
            // logging below.
            IsolatedStorageSettings.ApplicationSettings.Save();

            try
            {
                SaveToFile(MainFileName);
                // The same document is written twice, leaving a second copy for LoadFromFile to
                // fall back on. If the main write throws, the backup keeps its previous contents.
                SaveToFile(BackupFileName);
                foreach (var board in Boards)
                {
                    // A board saves its notes only when it or at least one of its notes is dirty.
                    if (board.IsDirty || board.Notes.Any(n => n.IsDirty))
                    {
                        board.SaveNotes();
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e);
            }
        }

        /// <summary>
        /// Returns false when the file is absent or when opening, parsing or applying it throws;
        /// returns true only after FromXml has run.
        /// </summary>
        public Boolean LoadFromFile(string filename)
        {
            try
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!isoStore.FileExists(filename)) return false;
                    using (var stream = new IsolatedStorageFileStream(filename, System.IO.FileMode.Open, isoStore))
                    {
                        XDocument xDoc = XDocument.Load(stream);
                        FromXml(xDoc);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }


        public void LoadFromFile()
        {
            if (LoadFromFile(MainFileName)) return;
            if (LoadFromFile(BackupFileName)) return;
            // Reached only when both the main file and the backup failed to load.
            SampleDataLoader.Load(MainModel.GetInstance());
        }

        public void FromXml(XDocument xDoc)
        {
            // Clearing first makes a load replace the boards rather than append to them.
            Boards.Clear();
            // Descendants finds BoardModel elements at any depth. The DataVersion element that
            // ToXml writes is not read here.
            foreach (XElement xModel in xDoc.Descendants("BoardModel"))
            {
                var board = new BoardModel();
                board.LoadXml(xModel);
                Boards.Add(board);
            }
        }


        public XDocument ToXml()
        {
            XDocument xDoc = new XDocument(new XElement("root", 
                new XElement("DataVersion", "1")));
            foreach (var board in Boards)
            {
                xDoc.Root.Add(board.GetXml());
            }
            return xDoc;
        }


        public BoardModel GetBoardById(string id)
        {
            foreach(var board in boards)
			{
                if (board.Id == id)
                {
                    return board;
                }
			}
            return null;
        }


        public NoteModel GetNoteById(string id)
        {
            foreach (var board in boards)
            {
                foreach (var note in board.Notes)
                {
                    if (note.Id == id)
                    {
                        return note;
                    }
                }
            }
            return null;
        }


        public ObservableCollection<BoardModel> Boards { get { return boards; } }

        public BoardModel GetNextBoard(BoardModel current)
        {
            var idx = Boards.IndexOf(current);
            // With 3 boards and current at index 2, (2+1)%3 gives 0, the first board. A board not
            // in the list has IndexOf -1, so 0 is returned. An empty list makes the modulo throw
            // DivideByZeroException.
            return Boards[(idx+1) % Boards.Count];
        }

        public BoardModel GetPrevBoard(BoardModel current)
        {
            var idx = Boards.IndexOf(current);
            // Index 0 wraps to Count-1. A board not in the list (-1) also gives the last board.
            return Boards[(idx > 0) ? idx - 1 : (Boards.Count - 1)];
        }
    }
}
