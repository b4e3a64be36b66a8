/*
 * Shows one NoteModel on a parent Canvas and lets the user drag or flick it. It learns that its
 * model has changed through a binding from MyDataContextProperty to the control's own DataContext.
 * When the model changes, it moves its PropertyChanged subscription to the new model and copies
 * the model's Position into Canvas.Left and Canvas.Top. Drag deltas and scaled flick velocities
 * are added to Position after clamping to the parent's size. The control's canvas offsets are
 * updated only through the "Position" change notification. Two storyboards switch between the
 * pressed and normal looks, and the edit button opens NoteEditView with the note's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

using WP7Utils;
using Size = System.Windows.Size;
using GestureEventArgs = Microsoft.Phone.Controls.GestureEventArgs;

namespace Taskboard
{
    public partial class NoteView : UserControl
    {
        /// <summary>
        /// Registered to get a callback: the pathless Binding set in the constructor follows the
        /// inherited DataContext, so each change of DataContext runs DataContextChanged.
        /// </summary>
        public static readonly DependencyProperty MyDataContextProperty =
            DependencyProperty.Register(
                "MyDataContext",
                typeof(object),
                typeof(NoteView),
                new PropertyMetadata(DataContextChanged)
            );
       
        
        public NoteView()
        {
            InitializeComponent();
            SetBinding(MyDataContextProperty, new Binding());

        }

        /// <summary>
        /// Unsubscribing from the old model stops a reused view from moving with a note it no
        /// longer shows.
        /// </summary>
        private static void DataContextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var view = (NoteView)sender;
            var oldNotifier = e.OldValue as INotifyPropertyChanged;
            if (oldNotifier != null)
            {
                oldNotifier.PropertyChanged -= view.noteModel_PropertyChanged;
            }
            var notifier = e.NewValue as INotifyPropertyChanged;
            if (notifier != null)
            {
                notifier.PropertyChanged += view.noteModel_PropertyChanged;
            }
            view.UpdateNotePosition();
        }

        /// <summary>
        /// Reads the attached Canvas.Left and Canvas.Top values, which are 0 when unset.
        /// </summary>
        public Point PositionOnCanvas // Position on Canvas relative to its parent 
        {
            get
            {
                return new Point((double)GetValue(Canvas.LeftProperty),
                                 (double)GetValue(Canvas.TopProperty));
            }
        }

        /// <summary>
        /// Walks up the Parent chain and returns null when the control is not inside a BoardPage.
        /// </summary>
        BoardPage GetParentBoard()
        {
            var parent = Parent as FrameworkElement;
            while (parent != null && !(parent is BoardPage))
            {
                parent = parent.Parent as FrameworkElement;
            }
            return parent as BoardPage;
        }

        void UpdateNotePosition()
        {
            // Positioning is skipped until both a model and a BoardPage ancestor exist.
            if (GetModel() != null && GetParentBoard() != null)
            {
                Log.LogTrace("UpdateNotePosition {0} {1}".With(GetModel().Position.X, GetModel().Position.Y));
                SetValue(Canvas.LeftProperty, GetModel().Position.X);
                SetValue(Canvas.TopProperty, GetModel().Position.Y);
            }
        }

        public NoteModel GetModel()
        {
            return (DataContext is NoteModel) ? (DataContext as NoteModel) : null;
        }

        void noteModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Position")
            {
                UpdateNotePosition();
            }
        }

        private void GestureListener_DragStarted(object sender, DragStartedGestureEventArgs e)
        {
            Log.LogTrace("NoteView: GestureListener_DragStarted");
            GoToPressedAppearance();
        }

        private void ShiftNote(NoteModel note, Point delta)
        {
            var parent = this.Parent as FrameworkElement;

            // A parent that has not been measured yet (size under 1) would give meaningless
            // bounds, so the move is skipped.
            if (parent.ActualWidth < 1 || parent.ActualHeight < 1) return;

            Point p = new Point(note.Position.X + delta.X, note.Position.Y + delta.Y);
            // The clamps let half the note's width hang past the left or right edge but keep it
            // fully inside vertically. With a 480-wide parent and a 200-wide note, X stays within
            // -100 to 380.
            p.X = Math.Max(p.X, -ActualWidth / 2);
            p.Y = Math.Max(p.Y, 0);
            p.X = Math.Min(p.X, parent.ActualWidth - ActualWidth / 2);
            p.Y = Math.Min(p.Y, parent.ActualHeight - ActualHeight);
            // Canvas offsets are not set here; they follow from the model's Position change, which
            // noteModel_PropertyChanged handles.
            note.Position = p;
        }

        private void GestureListener_DragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            if (Parent != null)
            {
                Point delta = new Point(e.HorizontalChange, e.VerticalChange);
                Log.LogTrace("NoteView: GestureListener_DragDelta delta {0} {1}".With(delta.X, delta.Y));
                ShiftNote(GetModel(), delta);
            }
        }

        private void GestureListener_Flick(object sender, FlickGestureEventArgs e)
        {
            // Velocity divided by 100 becomes an extra shift; a horizontal velocity of 1500 moves
            // the note 15 units.
            Point delta = new Point(e.HorizontalVelocity / 100, e.VerticalVelocity / 100);
            Log.LogTrace("NoteView: GestureListener_Flick delta {0} {1} angle {2}".With(delta.X, delta.Y, e.Angle));

            ShiftNote(GetModel(), delta);

            GoToNormalAppearance();
            // A flick ends the gesture, so the move is completed here as well as in DragCompleted.
            GetModel().CompleteMoveOperation();
        }

        void GestureListener_DragCompleted(object sender, DragCompletedGestureEventArgs e)
        {
            Log.LogTrace("NoteView: GestureListener_DragCompleted");
            GetModel().CompleteMoveOperation();
        }

        private void GestureListener_Tap(object sender, GestureEventArgs e)
        { }

        public void GoToPressedAppearance()
        {
            // Starting the storyboard only when it is not already active keeps a repeated press
            // from restarting the animation.
            if (NotePressed.GetCurrentState() != System.Windows.Media.Animation.ClockState.Active)
                NotePressed.Begin();
        }

        public void GoToNormalAppearance()
        {
            // The pressed animation is stopped before the normal look plays.
            NotePressed.Stop();
            if (NoteNormal.GetCurrentState() != System.Windows.Media.Animation.ClockState.Active)
                NoteNormal.Begin();
        }
        
        private void btnEditNote_Click(object sender, RoutedEventArgs e)
        {
            NavigateToEditor();
        }

        private void btnDeleteNote_Click(object sender, RoutedEventArgs e)
        {
            GetModel().Remove();
        }

        private void LayoutRoot_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            GoToPressedAppearance();
        }

        private void LayoutRoot_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            GoToNormalAppearance();
        }
        

        private void LayoutRoot_ManipulationDelta(object sender, System.Windows.Input.ManipulationDeltaEventArgs e)
        {
        }

        private void GestureListener_DoubleTap(object sender, GestureEventArgs e)
        {
            GoToNormalAppearance();
        }

        public void NavigateToEditor()
        {
            GoToNormalAppearance();
            // "newnote" is "false", so cancelling in the editor keeps this existing note.
            Navigation.NavigateToPage<NoteEditView>("noteid", GetModel().Id, "newnote", "false");
        }

     }
}
