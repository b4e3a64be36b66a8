/*
 * Edits a note through a copy. On arrival it finds the note named by the "noteid" query value and
 * clones it into a fresh NoteModel that becomes the DataContext. Changes are copied back to the
 * original only when Save is pressed with non-blank text. Four rectangles act as a colour picker:
 * when the page loads they get their fills and tags from NoteModel's supported colours, and
 * picking one narrows its margin and writes the colour into the clone. Cancel and the hardware
 * Back key remove the original if it was opened as a new note, and Delete always removes it.
 * Leaving the page by any route saves the whole model.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using WP7Utils;

namespace Taskboard
{
    public partial class NoteEditView : PhoneApplicationPage
    {
        /// <summary>
        /// The note in the shared model; edits reach it only through the CopyTo call in
        /// btnSave_Click.
        /// </summary>
        NoteModel originalModel;
        /// <summary>
        /// Set from the "newnote" query value; when true, leaving without saving removes the note.
        /// </summary>
        Boolean isNewNote;

        public NoteEditView()
        {
            InitializeComponent();
            Loaded += NoteEditView_Loaded;
			BackKeyPress += NoteEditView_BackKeyPress;
            textNote.LostFocus += textNote_LostFocus;

            foreach (var colorElement in getColorElements())
            {
                colorElement.ManipulationStarted += Color_ManipulationStarted;
            }
        }

        void textNote_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        void Color_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            // Tag holds the Color assigned in NoteEditView_Loaded.
            SelectColor((Color)(sender as FrameworkElement).Tag);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Coming back to this page (e.g. from About) keeps the clone and its unsaved edits.
            if (GetModel() != null) return;
            // Indexing QueryString throws KeyNotFoundException when "noteid" is missing.
            var noteId = NavigationContext.QueryString["noteid"];
            var note = MainModel.GetInstance().GetNoteById(noteId);
            if (note == null)
            {
                throw new ArgumentException("Note " + noteId + " not found.");
            }

            var newNote = NavigationContext.QueryString["newnote"];
            // Boolean.Parse accepts "true" or "false" in any case and throws on any other text.
            BindModel(note, Boolean.Parse(newNote));
        }


        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Runs on every exit, including the trip to About, so the model is saved even while
            // edits still sit only in the clone.
            MainModel.GetInstance().SaveToFile();
            base.OnNavigatedFrom(e);
        }

        List<FrameworkElement> getColorElements()
        {
            return new List<FrameworkElement> { rect1, rect2, rect3, rect4 };
        }

        void SelectColor(Color color)
        {
            foreach (var colorElement in getColorElements())
            {
                // Every rectangle is reset to margin 12 before the test, so only rectangles whose
                // fill equals the colour end up at margin 3.
                colorElement.Margin = new Thickness(12);
                if (((colorElement as Rectangle).Fill as SolidColorBrush).Color == color)
                {
                    colorElement.Margin = new Thickness(3);
                    // Color.ToString gives the #AARRGGBB hex form.
                    GetModel().BackgroundColor = color.ToString();
                }
            }
        }

        void NoteEditView_Loaded(object sender, RoutedEventArgs e)
        {
            var colors = NoteModel.GetSupportedColors();
            // Rectangles and colours are paired by index, so any count other than four throws.
            if (colors.Count != 4)
            {
                throw new System.ArgumentException("Wrong number of colors");
            }

            for (int i = 0; i < getColorElements().Count; i++)
            {
                (getColorElements()[i] as Rectangle).Fill = new SolidColorBrush(colors[i]);
                getColorElements()[i].Tag = colors[i];
            }

            if (GetModel() != null)
            {
                // Applies the selection again now that the rectangles carry their colours.
                SelectColor(ColorConverter.ToColor(GetModel().BackgroundColor));
            }
            textNote.Focus();
        }

        void BindModel(NoteModel note, bool _isNewNote)
        {
            originalModel = note;
            // Working on a clone lets Cancel and Back discard edits simply by never copying them
            // back.
            NoteModel clone = new NoteModel();
            note.CopyTo(clone);
            DataContext = clone;
            SelectColor(ColorConverter.ToColor(clone.BackgroundColor));

            isNewNote = _isNewNote;
        }

        NoteModel GetModel()
        {
            return (DataContext != null && DataContext is NoteModel) ? (DataContext as NoteModel) : null;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // A TextBox binding updates its source on lost focus by default, so the text is pushed
            // into the clone here before it is checked.
            textNote.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // Text made only of whitespace counts as empty.
            if (GetModel().Text.Trim() == "")
            {
                MessageBox.Show("Enter note text");
                textNote.Focus();
                return;
            }
            GetModel().CopyTo(originalModel);    // commit
            Navigation.Back();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (isNewNote)
            {
                originalModel.Remove();
            }
            Navigation.Back();
        }

        private void NoteEditView_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (isNewNote)
            {
                // e.Cancel is not set, so the back navigation still goes ahead after the removal.
                originalModel.Remove();
            }
        }


        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Removes the original whether it is new or existing; OnNavigatedFrom then saves the
            // model.
            originalModel.Remove();
            Navigation.Back();
        }

        private void btnAbout_Click(object sender, EventArgs e)
        {
            Navigation.NavigateToPage<AboutPage>();
        }

    }

}
