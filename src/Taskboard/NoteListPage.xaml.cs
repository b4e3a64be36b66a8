/*
 * Lists the notes in one drawer of one board, chosen by the boardid and drawer query parameters,
 * and lets the user restore the selected notes to the board surface or delete them. The whole
 * model is saved whenever the page is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using WP7Utils;

namespace Taskboard
{
    public partial class NoteListPage : PhoneApplicationPage
    {
        string boardId;
        string drawer;

        public NoteListPage()
        {
            InitializeComponent();
        }
        void BindModel()
        {
            var board = MainModel.GetInstance().GetBoardById(boardId);
            // Clears every selection on the board so the page starts with nothing selected.
            board.SelectAllNotes(false);
            // The list is bound to the lazy drawer query, not a copy, so each re-enumeration
            // reflects the board's current notes.
            this.listItems.ItemsSource = board.GetNotesFromDrawer(drawer);
        }
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Coming back to this page (e.g. from About) keeps the notes the user has selected.
            if (GetModel() != null) return;
            // Without both parameters the page stays unbound and GetModel keeps returning null.
            if (this.NavigationContext.QueryString.ContainsKey("boardid")
                    && this.NavigationContext.QueryString.ContainsKey("drawer"))
            {
                boardId = this.NavigationContext.QueryString["boardid"];
                drawer = this.NavigationContext.QueryString["drawer"];
                this.PageTitle.Text = drawer;
                BindModel();
            }
        }
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            MainModel.GetInstance().SaveToFile();
            base.OnNavigatedFrom(e);
        }
        IEnumerable<NoteModel> GetModel()
        {
            // Returns null until BindModel has set ItemsSource, which OnNavigatedTo uses to tell a
            // first visit from a return.
            if (this.listItems.ItemsSource is IEnumerable<NoteModel>) 
                return this.listItems.ItemsSource as IEnumerable<NoteModel>;
            return null;
        }

        bool SelectionExists()
        {
            if (GetModel().Any(n => n.Selected)) return true;
            MessageBox.Show("Please select some notes");
            return false;
        }

        private void btnRestore_Click(object sender, EventArgs e)
        {
            if (!SelectionExists()) return;
            var board = MainModel.GetInstance().GetBoardById(boardId);
            // Restoring clears the Drawer of the selected notes, so they leave this list; the page
            // then goes back.
            board.RestoreSelectedNotes();
            Navigation.Back();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (!SelectionExists()) return;
            // The query sorts, so it reads all the drawer's notes before yielding the first one;
            // removing notes from the board in the loop does not disturb it.
            foreach (var n in GetModel())
            {
                if (n.Selected) n.Remove();
            }
            // Rebinds so the list is refreshed after the removals.
            BindModel();
        }

        private void btnAbout_Click(object sender, EventArgs e)
        {
            Navigation.NavigateToPage<AboutPage>();
        }
    }
}
