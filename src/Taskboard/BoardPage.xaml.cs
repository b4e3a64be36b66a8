/*
 * Shows one board of notes on a canvas and lets the user move notes into three drawer areas (done,
 * later, trash) in the bottom panel. The page listens to its board's note collection, the board's
 * drawer-change event and each note's move-complete event, and keeps one NoteView per note that is
 * not in a drawer. When a note finishes moving, the drawer area it overlaps most becomes its
 * drawer, and the board's drawer-change event then animates its view into that area. Gestures on
 * empty canvas create notes or flick to neighbouring boards, and the drawer areas open note lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using System.Windows.Media.Animation;
using System.Collections.Specialized;
using System.Windows.Media;
using System.Windows.Navigation;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Tasks;

namespace Taskboard
{
    public partial class BoardPage : PhoneApplicationPage
    {
        #region Fields

        /// <summary>
        /// Maps each drawer area to its transform into mainCanvas coordinates; filled by
        /// panelBottom_LayoutUpdated and read by AnimateMoveToDrawer.
        /// </summary>
        private readonly Dictionary<FrameworkElement, GeneralTransform> areaTransforms = new Dictionary<FrameworkElement, GeneralTransform>();

        // Using a DependencyProperty as the backing store for MyDataContext.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MyDataContextProperty =
            DependencyProperty.Register("MyDataContext", typeof(object), typeof(BoardPage), new PropertyMetadata(DataContextChanged));
        /// <summary>
        /// Maps a running NoteToDrawer storyboard to the view it moves, so the Completed handler
        /// knows which view to remove from the canvas.
        /// </summary>
        private readonly Dictionary<Storyboard, NoteView> viewsBeingAnimated = new Dictionary<Storyboard, NoteView>();
        #endregion Fields 

        #region Constructors

        public BoardPage()
        {
            this.InitializeComponent();
            // An empty Binding binds MyDataContext to the page's own DataContext, so every
            // DataContext assignment reaches DataContextChanged and rebinds the board.
            SetBinding(MyDataContextProperty, new System.Windows.Data.Binding());
            this.Loaded += BoardPage_Loaded;
            mainCanvas.LayoutUpdated += new EventHandler(mainCanvas_LayoutUpdated);
            panelBottom.LayoutUpdated += new EventHandler(panelBottom_LayoutUpdated);
        }

        #endregion Constructors 

        #region Methods

        /// <summary>
        /// Recomputes the area transforms on every layout pass of the bottom panel, so they follow
        /// size and position changes.
        /// </summary>
        private void panelBottom_LayoutUpdated(object sender, EventArgs e)
        {
            try
            {
                // Before the panel has been measured the areas have no size, and transforms taken
                // then would be useless.
                if (areaDone.ActualHeight < 1 || areaDone.ActualWidth < 1)
                    return;

                areaTransforms[areaDone] = areaDone.TransformToVisual(mainCanvas);
                areaTransforms[areaLater] = areaLater.TransformToVisual(mainCanvas);
                areaTransforms[areaTrash] = areaTrash.TransformToVisual(mainCanvas);
            }
            catch (Exception)
            {
            }
        }

        void mainCanvas_LayoutUpdated(object sender, EventArgs e)
        {
            // Keeps the bottom panel pinned to the canvas bottom whenever the canvas is laid out
            // again.
            PositionBottomPanel();
        }

        private void BoardPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The buy link appears only when the app reports it is running as a trial.
            textBuyIt.Visibility = System.Windows.Visibility.Collapsed;

            if ((System.Windows.Application.Current as App).IsTrial)
            {
                this.textBuyIt.Visibility = System.Windows.Visibility.Visible;
            }

            this.panelBottom.Visibility = System.Windows.Visibility.Visible;
            this.mainCanvas.UpdateLayout();
        }

        /// <summary>
        /// Runs on each change of MyDataContext, which follows DataContext through the binding set
        /// in the constructor.
        /// </summary>
        private static void DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var p = sender as BoardPage;

            // The handlers added to an earlier board are taken off first.
            if (e.OldValue is BoardModel)
            {
                p.UnbindModel(e.OldValue as BoardModel);
            }
            // BoardModel is the only type that gets through. Any other new value, including null,
            // becomes null here and BindModel fails on it.
            p.BindModel(e.NewValue as BoardModel);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            string id = null;
            // A board id in the query string is stored as RecentBoard, so a later navigation
            // without an id reopens the same board.
            if (NavigationContext.QueryString.ContainsKey("boardid"))
            {
                id = NavigationContext.QueryString["boardid"];
                IsolatedStorageSettings.ApplicationSettings["RecentBoard"] = id;
            }
            else
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains("RecentBoard"))
                {
                    id = IsolatedStorageSettings.ApplicationSettings["RecentBoard"].ToString();
                }
            }

            var b = MainModel.GetInstance().GetBoardById(id);
            // An unknown or missing id gives null from GetBoardById, and the first board is shown
            // instead.
            DataContext = b ?? MainModel.GetInstance().Boards[0];

            // With an animate value, the board slides in from that side; without one the layout
            // root is made visible at once.
            if (NavigationContext.QueryString.ContainsKey("animate"))
            {
                if (NavigationContext.QueryString["animate"] == "left")
                {
                    AppearFromLeft.Begin();
                }
                else if (NavigationContext.QueryString["animate"] == "right")
                {
                    AppearFromRight.Begin();
                }
            }
            else
            {
                LayoutRoot.Opacity = 1;
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // The whole model is saved on every navigation away from the page, not only when going
            // back.
            MainModel.GetInstance().SaveToFile();
            // Going back takes this page off the back stack for good, so it lets go of the board.
            if (e.NavigationMode == NavigationMode.Back)
            {
                UnbindModel(GetModel());
            }
            base.OnNavigatedFrom(e);
        }

        private void AddNoteView(NoteModel note, bool animate)
        {
            // Notes sitting in a drawer have no view on the board.
            if (note.Drawer != null)
                return;

            // Any existing view for the note is removed first, so a note never has two views.
            var oldNoteView = GetNoteViewByModel(note);
            if (oldNoteView != null)
                mainCanvas.Children.Remove(oldNoteView);


            NoteView n = new NoteView();
            if (animate)
            {
                n.NoteAppears.Begin();
            }
            mainCanvas.Children.Add(n);
            // The DataContext is set after the view is on the canvas; GetNoteViewByModel finds
            // views by this DataContext.
            n.DataContext = note;

            // The handler is taken off again in RemoveNoteView or UnbindModel.
            note.MoveComplete += NoteModel_MoveComplete;
        }

        private void AnimateMoveToDrawer(NoteView view)
        {
            Dictionary<string, FrameworkElement> areas = new Dictionary<string, FrameworkElement>();
            areas[NoteModel.DRAWER_DONE] = areaDone;
            areas[NoteModel.DRAWER_TRASH] = areaTrash;
            areas[NoteModel.DRAWER_LATER] = areaLater;

            // Drawer holds one of the three drawer constants here, so the lookup picks that
            // drawer's area.
            var area = areas[view.GetModel().Drawer];

            // Takes the point at the horizontal centre and a quarter of the height of the area, in
            // canvas coordinates, then shifts it back by the area's render transform origin. For a
            // 200 by 100 area at canvas (0, 700) with origin (0.5, 0.5), that is (100, 725) minus
            // (100, 50), giving (0, 675).
            var areaCenter = areaTransforms[area].Transform(new Point(area.ActualWidth / 2, area.ActualHeight / 4));
            areaCenter = new Point(areaCenter.X - area.ActualWidth * area.RenderTransformOrigin.X, areaCenter.Y - area.ActualHeight * area.RenderTransformOrigin.Y);

            (view.NoteToDrawer.Children[1] as DoubleAnimation).To = areaCenter.X - view.PositionOnCanvas.X;
            (view.NoteToDrawer.Children[2] as DoubleAnimation).To = areaCenter.Y - view.PositionOnCanvas.Y;

            // Removing before adding keeps a single Completed subscription even when the same view
            // is animated again.
            view.NoteToDrawer.Completed -= NoteToDrawerStoryboard_Completed;
            view.NoteToDrawer.Completed += NoteToDrawerStoryboard_Completed;
            viewsBeingAnimated[view.NoteToDrawer] = view;

            view.NoteToDrawer.Begin();
        }

        /// <summary>
        /// Removes the view once its fly-to-drawer animation has finished, and forgets the
        /// storyboard.
        /// </summary>
        void NoteToDrawerStoryboard_Completed(object sender, EventArgs e)
        {
            Storyboard s = sender as Storyboard;
            if (s != null && viewsBeingAnimated.ContainsKey(s))
            {
                mainCanvas.Children.Remove(viewsBeingAnimated[s]);
                viewsBeingAnimated.Remove(s);
            }
        }

        private void RemoveNoteView(NoteModel note)
        {
            var oldNoteView = GetNoteViewByModel(note);
            if (oldNoteView != null)
            {
                // A note that went into a drawer is animated there and removed on completion;
                // otherwise its view is removed at once.
                if (note.Drawer != null)
                {
                    AnimateMoveToDrawer(oldNoteView);
                }
                else
                {
                    mainCanvas.Children.Remove(oldNoteView);
                }
            }

            note.MoveComplete -= NoteModel_MoveComplete;
        }

        private void BindModel(BoardModel model)
        {
            model.Notes.CollectionChanged += Notes_CollectionChanged;
            model.NoteDrawerChanged += model_NoteDrawerChanged;


            // Walks backwards so removals do not shift the indices still to be visited; children
            // other than NoteView, such as the bottom panel, stay.
            for (int i = mainCanvas.Children.Count - 1; i >= 0; i--)
            {
                if (mainCanvas.Children[i] is NoteView)
                {
                    mainCanvas.Children.RemoveAt(i);
                }
            }

            foreach (var n in model.Notes)
            {
                // Views for an initially loaded board appear without the entry animation.
                AddNoteView(n, false);
            }


        }

        private void UnbindModel(BoardModel model)
        {
            model.Notes.CollectionChanged -= Notes_CollectionChanged;
            model.NoteDrawerChanged -= model_NoteDrawerChanged;
            foreach (var n in model.Notes)
            {
                n.MoveComplete -= NoteModel_MoveComplete;
            }
            // A note view listens to its note, so it is let go of its note as well.
            foreach (var view in mainCanvas.Children.OfType<NoteView>())
            {
                view.DataContext = null;
            }
        }

        void model_NoteDrawerChanged(NoteModel note)
        {
            // A null drawer means the note came back onto the board, so it gets an animated view;
            // otherwise its view leaves for the drawer.
            if (note.Drawer == null)
            {
                AddNoteView(note, true);
            }
            else
            {
                RemoveNoteView(note);
            }
        }

        /// <summary>
        /// Returns the area in canvas units of the intersection of the two elements' bounding
        /// rectangles. A 100 by 100 note at (0, 0) and a 200 by 200 area at (50, 50) overlap in a
        /// 50 by 50 square, giving 2500.
        /// </summary>
        private double MeasureAreaOverlap(FrameworkElement areaUi, FrameworkElement noteUi)
        {
            // An unmeasured note covers nothing.
            if (noteUi.ActualWidth == 0 || noteUi.ActualHeight == 0)
                return 0;
            try
            {
                Rect noteOnCanvas = noteUi.TransformToVisual(mainCanvas).TransformBounds(new Rect(0, 0, noteUi.ActualWidth, noteUi.ActualHeight));
                Rect areaOnCanvas = areaUi.TransformToVisual(mainCanvas).TransformBounds(new Rect(0, 0, areaUi.ActualWidth, areaUi.ActualHeight));

                // Rect is a struct, so Intersect changes this copy and leaves areaOnCanvas as it
                // was.
                Rect overlap = areaOnCanvas;
                overlap.Intersect(noteOnCanvas);

                if (overlap.IsEmpty)
                    return 0;
                else
                    return overlap.Width * overlap.Height;
            }
            catch (System.ArgumentException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Linear search by reference, matching the note against each NoteView's DataContext;
        /// returns null when no view shows the note.
        /// </summary>
        private NoteView GetNoteViewByModel(NoteModel note)
        {
            foreach (var element in mainCanvas.Children)
            {
                if (element is NoteView)
                {
                    var noteView = element as NoteView;
                    if (noteView.DataContext == note)
                    {
                        return noteView;
                    }
                }
            }
            return null;
        }

        private void NoteModel_MoveComplete(NoteModel note)
        {
            var noteView = GetNoteViewByModel(note);
            if (noteView != null)
            {

                double doneOverlap = MeasureAreaOverlap(areaDone, noteView);
                double laterOverlap = MeasureAreaOverlap(areaLater, noteView);
                double trashOverlap = MeasureAreaOverlap(areaTrash, noteView);

                // Only an area with strictly the largest overlap wins. On a tie, such as done 400,
                // later 400, trash 100, or when all three are zero, no branch runs and the note
                // keeps its drawer and stays on the board.
                if (trashOverlap > doneOverlap && trashOverlap > laterOverlap)
                {
                    note.Drawer = NoteModel.DRAWER_TRASH;
                }
                else
                {
                    if (laterOverlap > doneOverlap && laterOverlap > trashOverlap)
                    {
                        note.Drawer = NoteModel.DRAWER_LATER;
                    }
                    else
                    {
                        if (doneOverlap > laterOverlap && doneOverlap > trashOverlap)
                        {
                            note.Drawer = NoteModel.DRAWER_DONE;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only Add and Remove actions are handled; other collection changes leave the views as
        /// they are.
        /// </summary>
        private void Notes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var o in e.NewItems)
                {
                    AddNoteView(o as NoteModel, true);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var o in e.OldItems)
                {
                    RemoveNoteView(o as NoteModel);
                }
            }
        }

        /// <summary>
        /// Returns null when the DataContext is not a BoardModel.
        /// </summary>
        private BoardModel GetModel()
        {
            return DataContext as BoardModel;
        }

        /// <summary>
        /// Hit-tests the whole visual tree at a point in root coordinates and returns the first
        /// NoteView in the result, or null.
        /// </summary>
        private static NoteView GetNoteViewByPosition(Point p)
        {
            var res = VisualTreeHelper.FindElementsInHostCoordinates(p, Application.Current.RootVisual);
            foreach (UIElement e in res)
            {
                if (e is NoteView)
                {
                    return e as NoteView;
                }
            }
            return null;
        }

        private void CreateNoteAt(double X, double Y)
        {
            NoteModel n = new NoteModel();
            // The 30-unit offset roughly centres the new note on the finger. A tap at (100, 200)
            // puts the note's position at (70, 170).
            n.Position = new Point(X - 30, Y - 30);
            // Adding to the board's notes raises Notes_CollectionChanged, which creates the
            // animated view before the editor opens.
            GetModel().Notes.Add(n);

            // The newnote flag tells the editor that the note was just created.
            WP7Utils.Navigation.NavigateToPage<NoteEditView>("noteid", n.Id, "newnote", "true");
        }

        /// <summary>
        /// A double tap on a note opens its editor; on empty canvas outside the bottom panel it
        /// creates a note there.
        /// </summary>
        private void GestureListener_DoubleTap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            var p = e.GetPosition(Application.Current.RootVisual);
            var noteView = GetNoteViewByPosition(p);
            if (noteView != null)
            {
                noteView.NavigateToEditor();
            }
            else
            {
                // The hit test uses root coordinates, while the new note is placed in canvas
                // coordinates.
                var r = VisualTreeHelper.FindElementsInHostCoordinates(p, Application.Current.RootVisual);
                if (!r.Contains(panelBottom))
                {
                    CreateNoteAt(e.GetPosition(mainCanvas).X, e.GetPosition(mainCanvas).Y);
                }
            }
        }

        /// <summary>
        /// A hold creates a note only on empty canvas outside the bottom panel; on a note it does
        /// nothing.
        /// </summary>
        private void GestureListener_Hold(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            var p = e.GetPosition(Application.Current.RootVisual);
            if (GetNoteViewByPosition(p) == null)
            {
                var r = VisualTreeHelper.FindElementsInHostCoordinates(p, Application.Current.RootVisual);
                if (!r.Contains(panelBottom))
                {
                    CreateNoteAt(e.GetPosition(mainCanvas).X, e.GetPosition(mainCanvas).Y);
                }
            }
        }

        private void PositionBottomPanel()
        {
            // The panel sits flush with the canvas bottom and spans its full width; on an 800-high
            // canvas a 100-high panel gets Top 700.
            panelBottom.SetValue(Canvas.TopProperty, mainCanvas.ActualHeight - panelBottom.Height);
            panelBottom.Width = mainCanvas.ActualWidth;
        }

        private void areaDone_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            // Marking the manipulation handled keeps it from routing further, then the list of
            // that drawer's notes opens.
            e.Handled = true;
            WP7Utils.Navigation.NavigateToPage<NoteListPage>("boardid", GetModel().Id, "drawer", NoteModel.DRAWER_DONE);
        }

        private void areaLater_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            e.Handled = true;
            WP7Utils.Navigation.NavigateToPage<NoteListPage>("boardid", GetModel().Id, "drawer", NoteModel.DRAWER_LATER);
        }

        private void areaTrash_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            e.Handled = true;
            WP7Utils.Navigation.NavigateToPage<NoteListPage>("boardid", GetModel().Id, "drawer", NoteModel.DRAWER_TRASH);
        }

        private void btnBoards_Click(object sender, RoutedEventArgs e)
        {
            WP7Utils.Navigation.NavigateToPage<MainPage>();
        }

        /// <summary>
        /// Only horizontal flicks that start on empty canvas outside the bottom panel switch
        /// boards.
        /// </summary>
        private void GestureListener_Flick(object sender, FlickGestureEventArgs e)
        {
            var p = e.GetPosition(Application.Current.RootVisual);
            if (e.Direction == System.Windows.Controls.Orientation.Horizontal && GetNoteViewByPosition(p) == null)
            {
                var r = VisualTreeHelper.FindElementsInHostCoordinates(p, Application.Current.RootVisual);
                if (!r.Contains(panelBottom))
                {
                    // A flick to the left brings the next board in from the right, and the other way round.
                    bool next = e.HorizontalVelocity < 0;
                    var board = next ? MainModel.GetInstance().GetNextBoard(GetModel()) : MainModel.GetInstance().GetPrevBoard(GetModel());
                    WP7Utils.Navigation.NavigateToPage<BoardPage>("boardid", board.Id, "animate", next ? "right" : "left");
                }
            }
        }

        private void BoardTitle_Click(object sender, RoutedEventArgs e)
        {
            WP7Utils.Navigation.NavigateToPage<MainPage>();
        }

        /// <summary>
        /// Opens the store details page; any exception from showing it is swallowed.
        /// </summary>
        private void textBuyIt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                marketplaceDetailTask.Show();
            }
            catch
            {
            }
        }
        #endregion Methods 
    }
}
