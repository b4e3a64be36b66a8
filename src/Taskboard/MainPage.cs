/*
 * Shows the board list from the shared MainModel instance, opens BoardPage with the tapped board's
 * Id, and deletes boards from a context menu. Creating and renaming share one title popup:
 * OpenBoardTitlePopup records the target in boardToRename, and btnOK_Click reads it to choose
 * between renaming that board and adding a new one. The model is written to file each time the
 * page is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.ComponentModel;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WP7Utils;

namespace Taskboard
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Board the title popup is editing; null means the popup creates a new board when OK is
        /// pressed.
        /// </summary>
        private BoardModel boardToRename; //hack - parameter to Click handler does not work

        // Constructor
        public MainPage()
        {
            InitializeComponent();
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // While the title popup is open, Back closes it like Cancel and the navigation is
            // cancelled, so the page stays.
            if (popupBoardTitle.IsOpen)
            {
                btnCancel_Click(null, null);
                e.Cancel = true;
            }
            base.OnBackKeyPress(e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Set on every arrival so returning from BoardPage binds to the same singleton with
            // any changes made there.
            this.DataContext = MainModel.GetInstance();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Runs on any navigation away, including the jump to BoardPage after a tap or after
            // creating a board.
            MainModel.GetInstance().SaveToFile();
            base.OnNavigatedFrom(e);
        }

        private void listItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            { 
                // The board Id is passed as the "boardid" page parameter, not the object.
                WP7Utils.Navigation.NavigateToPage<BoardPage>("boardid", (e.AddedItems[0] as BoardModel).Id);
                // Cleared so the same board can be tapped again on return.
                listItems.SelectedIndex = -1;
            }
        }

        private void OpenBoardTitlePopup(BoardModel _boardToRename = null)
        {
            boardToRename = _boardToRename;
            if (boardToRename == null) 
            {
                textNewTitle.Text = "";
            } 
            else 
            {
                textNewTitle.Text = boardToRename.Title;
            }
            WP7Utils.Navigation.OpenPopup(this, popupBoardTitle);
        }

        private void btnRenameBoard_Click(object sender, RoutedEventArgs e)
        {
            // The context menu item's DataContext is the board of the list entry it was opened on.
            OpenBoardTitlePopup((sender as MenuItem).DataContext as BoardModel);
        }

        private void btnDeleteBoard_Click(object sender, RoutedEventArgs e)
        {
            // At least one board must always remain; this check runs before the target board is
            // even looked up.
            if (MainModel.GetInstance().Boards.Count <= 1)
            {
                MessageBox.Show("Cannot delete last board");
                return;
            }
            BoardModel boardToDelete = (sender as MenuItem).DataContext as BoardModel;
            if (boardToDelete != null)
            {
                MainModel.GetInstance().Boards.Remove(boardToDelete);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(textNewTitle.Text))
            {
                MessageBox.Show("Please enter board title");
                return;
            }
            // Only empty text is rejected, so a title of one space passes and closes the popup.
            WP7Utils.Navigation.ClosePopup(this, popupBoardTitle);
            string title = textNewTitle.Text;
            if (boardToRename != null)
            {
                boardToRename.Title = title;
                return;
            }
            //new board
            var newBoard = new BoardModel(title);
            MainModel.GetInstance().Boards.Add(newBoard);
            WP7Utils.Navigation.NavigateToPage<BoardPage>("boardid", newBoard.Id);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Cleared so the following OK press takes the create path.
            boardToRename = null;
            OpenBoardTitlePopup();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            boardToRename = null;
            WP7Utils.Navigation.ClosePopup(this, popupBoardTitle);
        }

        private void popupBoardTitle_Opened(object sender, EventArgs e)
        {
            // Focus is moved into the title box so typing can start without a tap.
            textNewTitle.Focus();
        }

        private void btnAbout_Click(object sender, EventArgs e)
        {
            WP7Utils.Navigation.NavigateToPage<AboutPage>();
        }
    }
}
