/*
 * Holds one note: its text, position, colour, drawer name and owning board, raising change
 * notifications through the base class. The colour is kept as an index into a fixed list from
 * GetSupportedColors, and each colour change also stores that index in application settings so new
 * notes start with the last colour picked. ToXml and FromXml write and read the note by hand as an
 * XElement, using colorIndex rather than the colour string. CompleteMoveOperation lets the code
 * moving a note between boards or drawers signal its MoveComplete subscribers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using WP7Utils;
using System.Xml.Serialization;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using System.IO.IsolatedStorage;


namespace Taskboard
{
    public class NoteModel : ViewModelBase
    {
        /// <summary>
        /// Key in IsolatedStorageSettings that holds the colour index new notes start with.
        /// </summary>
        const string DEFAULT_COLOR_SETTINGS_KEY = "DefaultColorIndex";

        string id;
        string text;
        Point position;
        int colorIndex;
        bool selected;
        string _drawer;

        public NoteModel()
        {
            // Goes through the setter: with a stored default of 1, that colour differs from index
            // 0's, so colorIndex becomes 1 and the default is written back; with default 0 the
            // setter does nothing.
            BackgroundColor = GetSupportedColors()[DefaultColorIndex].ToString();
            // Each note gets a fresh GUID string; FromXml replaces it with the saved Id.
            id = Guid.NewGuid().ToString();
        }

        public string Id
        {
            get { return id; }
        }
        public string Text 
        {
            get { return text; }
            set 
            {
                if (value != text)
                {
                    text = value;
                    NotifyPropertyChanged("Text", true);
                }
            } 
        }

        public Point Position
        {
            get { return position; }
            set
            {
                if (value != position)
                {
                    position = value;
                    Log.LogTrace("NoteView: Position changed {0} {1} ".With(value.X, value.Y));
                    // Public so callers can raise the Position notification without changing the
                    // value.
                    FirePositionChanged();
                }
            }
        }

        public void FirePositionChanged()
        {
            NotifyPropertyChanged("Position", true);
        }


        /// <summary>
        /// in hex: #AARRGGBB
        /// </summary>
        public string BackgroundColor
        {
            // Derived from colorIndex each time; no colour string is stored in the note.
            get { return GetSupportedColors()[colorIndex].ToString(); }
            set
            {
                if (value != BackgroundColor)
                {
                    var supportedColors = GetSupportedColors();
                    // The hex text is turned into a Color and matched against the list; a value
                    // not in the list leaves colorIndex unchanged.
                    int index = supportedColors.IndexOf(value.ToColor());
                    if (index >= 0)
                    {
                        colorIndex = index;
                    }
                    // Runs even when the colour was not found, saving whatever index is current as
                    // the default for later notes.
                    DefaultColorIndex = colorIndex;
                    NotifyPropertyChanged("BackgroundColor", true);
                }
            }
        }

        static int DefaultColorIndex
        {
            get 
            {
                int index;
                // When the key is missing, 1 is stored without calling Save and returned.
                if (IsolatedStorageSettings.ApplicationSettings.TryGetValue(DEFAULT_COLOR_SETTINGS_KEY, out index))
                {
                    return index;
                }
                IsolatedStorageSettings.ApplicationSettings[DEFAULT_COLOR_SETTINGS_KEY] = 1;
                return 1;
            }
            set
            {
                IsolatedStorageSettings.ApplicationSettings[DEFAULT_COLOR_SETTINGS_KEY] = value;
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
        }

        public static List<Color> GetSupportedColors()
        {
            // A new list is built on each call. The order defines what saved ColorIndex values
            // mean, so reordering or inserting changes the colour of stored notes.
            var supportedColors = new List<Color>();
            supportedColors.Add("#FFBE6FBB".ToColor());
            supportedColors.Add("#FFEFEF85".ToColor());
            supportedColors.Add("#FF6464FF".ToColor());
            supportedColors.Add("#FF7DD07D".ToColor());
            return supportedColors;
        }

        [XmlIgnore]
        public BoardModel Parent { get; set; }

        public void CopyTo(NoteModel target)
        {
            // Colour, text and drawer are copied; Id, Position, Selected and Parent stay with the
            // target.
            target.BackgroundColor = BackgroundColor;
            target.Text = Text;
            target.Drawer = Drawer;
        }

        public bool Selected
        {
            get { return selected; }
            set
            {
                if (value != selected)
                {
                    selected = value;
                    NotifyPropertyChanged("Selected", false);
                }
            }
        }

        public string Drawer
        {
            get { return _drawer; }
            set
            {
                if (_drawer != value)
                {
                    _drawer = value;
                    NotifyPropertyChanged("Drawer", true);
                }
            }
        }

        public void Remove()
        {
            if (Parent != null)
            {
                // Detaches the note from its board's list; Parent itself is left set.
                Parent.Notes.Remove(this);
            }
        }

        /// <summary>
        /// to be called when note completes transition between boards and drawers
        /// </summary>
        public void CompleteMoveOperation()
        {
            if (MoveComplete != null)
            {
                // Handlers receive this note as the argument.
                MoveComplete(this);
            }
        }
        public event Action<NoteModel> MoveComplete;

        /// <summary>
        /// In general, avoid storing new properties here
        /// </summary>
        public System.Xml.Linq.XElement ToXml()
        {
            // XElement writes the doubles in culture-invariant form, which matches the
            // InvariantCulture parsing in FromXml. A null Drawer gives an empty element, which
            // FromXml turns back into null. Dates are stored as tick counts.
            var el = new XElement("NoteModel",
                new XElement("Id", Id),
                new XElement("Text", Text),
                new XElement("ColorIndex", colorIndex),
                new XElement("X", position.X),
                new XElement("Y", position.Y),
                new XElement("Drawer", Drawer),
                new XElement("DateModified", DateModified.Ticks.ToString()),
                new XElement("DateCreated", DateCreated.Ticks.ToString()));
            return el;
        }


        public void FromXml(XElement el)
        {
            // Elements with any other name are ignored and the note is left as it was.
            if(el.Name == "NoteModel")
            {
                // Id, Text, Drawer, X and Y are read without null checks, so the element must
                // contain them all; only ColorIndex and the two dates are optional.
                id = el.Element("Id").Value;
                Text = el.Element("Text").Value;
                // colorIndex is set directly, so no notification is raised and the stored default
                // colour is not changed; a missing ColorIndex gives index 0.
                colorIndex = (el.Element("ColorIndex") != null) ? int.Parse(el.Element("ColorIndex").Value) : 0;
                if (!String.IsNullOrEmpty(el.Element("Drawer").Value))
                {
                    Drawer = el.Element("Drawer").Value;
                } 
                else
                {
                    Drawer = null;
                }
                // Assigning Position raises its change notification and trace log when the loaded
                // point differs.
                Position = new Point(double.Parse(el.Element("X").Value, CultureInfo.InvariantCulture), double.Parse(el.Element("Y").Value, CultureInfo.InvariantCulture));

                var dateCreatedEl = el.Element("DateCreated");
                if (dateCreatedEl != null)
                {
                    this.DateCreated = new DateTime(long.Parse(dateCreatedEl.Value));
                }
                var dateModifiedEl = el.Element("DateModified");
                if (dateModifiedEl != null)
                {
                    this.DateModified = new DateTime(long.Parse(dateModifiedEl.Value));
                }
            }
        }
        /// <summary>
        /// Drawer names assigned to Drawer; null means the note sits on its board rather than in a
        /// drawer.
        /// </summary>
        public const string DRAWER_LATER = "Later";
        public const string DRAWER_DONE = "Done";
        public const string DRAWER_TRASH = "Trash";
    }
}
