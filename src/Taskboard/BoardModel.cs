/*
 * Holds one board: a generated Id, a title and its notes, kept in an observable collection whose
 * add and remove events attach each note to the board, mark the board dirty and relay drawer
 * changes through NoteDrawerChanged. The board's own XML carries only Id and Title. LoadXml marks
 * the board deflated, and the first read of Notes then loads the notes from a per-board file in
 * isolated storage, falling back to a .bak copy when that fails. SaveNotes writes both files with
 * the same content, keeping every note on the board surface but only the most recently modified
 * notes of each drawer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.IO.IsolatedStorage;
using WP7Utils;

namespace Taskboard
{
	public class BoardModel : ViewModelBase
	{
        /// <summary>
        /// Raised with the note whenever a note in this board reports a change to its Drawer
        /// property.
        /// </summary>
        public event Action<NoteModel> NoteDrawerChanged;
        string id;
        public string Id { get { return id; } }
        /// <summary>
        /// Backing store for Notes; the code reads it through the property so that a deflated board
        /// loads its notes first.
        /// </summary>
        readonly ObservableCollection<NoteModel> notes = new ObservableCollection<NoteModel>();
		public BoardModel()
		{
			// Each new board gets a fresh GUID string; LoadXml later overwrites it with the stored
			// Id.
			id = Guid.NewGuid().ToString();
            // Subscribed through the property, which on a new board (deflated is false) returns
            // the collection without touching storage.
            Notes.CollectionChanged += new NotifyCollectionChangedEventHandler(Notes_CollectionChanged);
        }
        public BoardModel(string _title) : this()
        {
            this.Title = _title;
        }

        void Notes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Added notes are claimed by this board and watched for drawer changes, and each one
            // marks the board dirty.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var child in e.NewItems)
                {
                    (child as NoteModel).Parent = this;
                    (child as NoteModel).PropertyChanged += new PropertyChangedEventHandler(BoardModel_NotePropertyChanged);
                    SetDirty();
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var child in e.OldItems)
                {
                    // A removed note is only detached when it still names this board as its
                    // parent; otherwise its Parent and handler are left as they are.
                    if ((child as NoteModel).Parent == this)
                    {
                        (child as NoteModel).Parent = null;
                        (child as NoteModel).PropertyChanged -= new PropertyChangedEventHandler(BoardModel_NotePropertyChanged);
                        SetDirty();
                    }
                }
            }
        }

        void BoardModel_NotePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var note = sender as NoteModel;
            if (e.PropertyName == "Drawer")
            {
                if (NoteDrawerChanged != null) NoteDrawerChanged(note);
            }
        }
        
        public ObservableCollection<NoteModel> Notes { 
            get {
                // A board restored by LoadXml reads its notes file on first access;
                // LoadNotesFromFile clears deflated before touching Notes again, so this does not
                // recurse.
                if (deflated) LoadNotes();
                return notes; 
            }
        }
		string _title;
		public string Title {
			get { return _title; }
			set {
				// Only a real change raises PropertyChanged.
				if (value != _title) {
					_title = value;
					NotifyPropertyChanged ("Title");
				}
			}
		}
		#region operations
        public void SelectAllNotes(bool select)
        {
            foreach (var n in Notes)
            {
                n.Selected = select;
            }
        }
        internal bool NotesSelected()
        {
            for (int i = Notes.Count - 1; i >= 0; i--)
            {
                if (Notes[i].Selected) return true;
            }
            return false;
        }
        public void RemoveSelectedNotes()
        {
            // Walks from the end so RemoveAt does not shift the indices still to be checked; each
            // removal passes through Notes_CollectionChanged.
            for (int i = Notes.Count - 1; i >= 0; i--)
            {
                if (Notes[i].Selected) Notes.RemoveAt(i);
            }
        }
        public void RemoveAllNotes()
        {
            // Removes notes one at a time instead of calling Clear so each raises a Remove event
            // and is detached; Clear raises Reset, which Notes_CollectionChanged does not handle.
            for (int i = Notes.Count - 1; i >= 0; i--)
            {
                Notes.RemoveAt(i);
            }
        }
        /// <summary>
        /// True after LoadXml until the notes file has been read; checked by the Notes getter.
        /// </summary>
        bool deflated;
        internal void RestoreSelectedNotes()
        {
            // Restored notes leave their drawer and land at a random spot: X from 0 to 299 and Y
            // from 0 to 499, since Random.Next excludes its upper bound.
            var rand = new Random();
            foreach (var n in Notes)
            {
                if (n.Selected)
                {
                    n.Drawer = null;
                    n.Position = new Point(rand.Next(0, 300), rand.Next(0, 500));
                }
            }
        }
        #endregion

        #region serialization
        /// <summary>
        /// Only Id and Title go into this element; notes are stored in their own file by SaveNotes.
        /// </summary>
        public XElement GetXml()
        {
            var el = new XElement("BoardModel",
                new XElement("Id", this.Id),
                new XElement("Title", this.Title));

            return el;
        }
        public void LoadXml(XElement el)
        {
            // Elements with any other name are ignored. Notes are not read here; deflated defers
            // that to the first Notes access.
            if (el.Name == "BoardModel")
            {
                id = el.Element("Id").Value;
                Title = el.Element("Title").Value;
                deflated = true;
            }
        }
        public override void SetClean()
        {
            Notes.ToList().ForEach(n => n.SetClean()); // notes are not as part of xml file so should clean themselves
            base.SetClean();
        }
        void LoadNotes()
        {
            // Built with the same pattern as in SaveNotes, so the Id ties a board to its notes
            // file and its .bak copy.
            string filename = "Notes_+" + Id + ".xml";
            string filenamebak = filename + ".bak";
            if (!LoadNotesFromFile(filename))
            { // try backup file
                LoadNotesFromFile(filenamebak);
            }
        }
        bool LoadNotesFromFile(string filename)
        {
            try
            { // try to open regular file
                // Cleared first because the Notes reads below would otherwise call LoadNotes
                // again.
                deflated = false;
                this.Notes.Clear();
                XDocument doc;
                using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // A missing file counts as failure, which lets LoadNotes try the backup.
                    if (!isoStore.FileExists(filename)) return false;
                    using (var isoStream = new IsolatedStorageFileStream(filename, System.IO.FileMode.Open, isoStore))
                    {
                        doc = XDocument.Load(isoStream);
                    }
                }
                foreach (var node in doc.Descendants("NoteModel"))
                {
                    var n = new NoteModel();
                    n.FromXml(node);
                    // Notes with null or empty text are dropped on load.
                    if (!string.IsNullOrEmpty(n.Text))
                    {
                        this.Notes.Add(n);
                    }
                }
                // Adding the notes marked the board dirty; freshly loaded state is clean.
                SetClean();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public void SaveNotes()
        {
            string filename = "Notes_+" + Id + ".xml";
            string filenamebak = filename+ ".bak";

            try
            {
                // Both files get the same content. An exception in either write is logged and not
                // rethrown, and if the first write throws the backup is not rewritten.
                SaveNotesToFile(filename);
                SaveNotesToFile(filenamebak); // keep backup
            }
            catch (Exception e)
            {
                Log.LogException(e);
            }
        }
        void SaveNotesToFile(string filename)
        {
            XDocument doc = new XDocument(new XElement("root", new XElement("DataVersion", "1")));

            // select notes to save
            var drawerLimits = new Dictionary<string, int>();
            // Caps per drawer, newest first: with 20 notes in the trash only the 15 most recently
            // modified are written, so the other 5 are gone after the next load. Notes in a drawer
            // not listed here are not saved.
            drawerLimits[NoteModel.DRAWER_TRASH] = 15;
            drawerLimits[NoteModel.DRAWER_LATER] = 500;
            drawerLimits[NoteModel.DRAWER_DONE] = 50;
            foreach (var n in Notes.Where(n => n.Drawer == null)) { doc.Root.Add(n.ToXml()); }
            foreach (String a in drawerLimits.Keys) 
            {
                IEnumerable<NoteModel> drawer = GetNotesFromDrawer(a).Take(drawerLimits[a]);
                foreach (var n in drawer) { 
                        doc.Root.Add(n.ToXml());
                }
            }
            
            // Save the file
            using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // FileMode.Create replaces any existing file of this name.
                using (var dataFile = new IsolatedStorageFileStream(filename, System.IO.FileMode.Create, isoStore))
                {
                    doc.Save(dataFile);
                }
            }
            SetClean();
        }

        public IEnumerable<NoteModel> GetNotesFromDrawer(string drawer)
        {
            // Sorted newest first by DateModified; the query is lazy and reads Notes again each
            // time it is enumerated.
            return this.Notes.Where(n => n.Drawer == drawer).OrderByDescending(n=>n.DateModified);
        }
        #endregion
    }
}
