/*
 * Replaces every board in the given model with four sample boards, puts help notes on the first
 * and a grocery list on the third, and colors the notes from a fixed index table. EmailXml
 * serializes the notes on each board's surface and opens the phone's email composer with that XML
 * as the body.
 */
using System;
using Microsoft.Phone.Tasks;
using System.Xml.Linq;
using System.Windows;
using WP7Utils;

namespace Taskboard
{
	public static class SampleDataLoader
	{
		public static void Load(MainModel model)
		{
			// Existing boards are discarded. New boards are not deflated, so the Notes reads below
			// do not touch storage.
			model.Boards.Clear();
			model.Boards.Add(new BoardModel() { Title = "Personal" });
			model.Boards.Add(new BoardModel() { Title = "Work" });
			model.Boards.Add(new BoardModel() { Title = "Groceries" });
			model.Boards.Add(new BoardModel() { Title = "Shopping" });
			var b1 = model.Boards[0];
			var b3 = model.Boards[2];
			
			b1.Notes.Add(new NoteModel()
			{
				Text = "Double-tap the board surface to create a note",
				Position = new Point(198, 183)
			});
			b1.Notes.Add(new NoteModel()
			{
				Text = "Drop notes to trash",
				Position = new Point(22, 433)
			});
			b1.Notes.Add(new NoteModel()
			{
				Text = "Double-tap a note to edit or change color",
				Position = new Point(172, 72)
			});
			b1.Notes.Add(new NoteModel()
			{
				Text = "Drop a note to 'Later' drawer and bring it back when needed",
				Position = new Point(66, 284)
			});
			b1.Notes.Add(new NoteModel()
			{
				Text = "Click 'Boards' button to open a different board",
				Position = new Point(234, 491)
			});
			
			b3.Notes.Add(new NoteModel()
			{
				Text = "To Buy",
				Position = new Point(18, 18)
			});
        	b3.Notes.Add(new NoteModel()
			{
				Text = "Bought",
				Position = new Point(300, 18)
			});
			b3.Notes.Add(new NoteModel()
			{
				Text = "Apples",
				Position = new Point(20, 120)
			});
			b3.Notes.Add(new NoteModel()
			{
				Text = "Bread",
				Position = new Point(25, 190)
			});
			b3.Notes.Add(new NoteModel()
			{
				Text = "Chicken",
				Position = new Point(20, 280)
			});
			b3.Notes.Add(new NoteModel()
			{
				Text = "Milk",
				Position = new Point(17, 360)
			});
			b3.Notes.Add(new NoteModel()
			{
				Text = "Soda",
				Position = new Point(300, 115)
			});
			b3.Notes.Add(new NoteModel()
			{
				Text = "Oranges",
				Position = new Point(290, 190)
			});
			b3.Notes.Add(new NoteModel()
			{
				Text = "Broccoli",
				Position = new Point(320, 260)
			});
			// The values index into GetSupportedColors, so that list needs at least four entries.
			// The counter restarts for each board: the first board's five notes take 1, 0, 2, 3,
			// 2, and the third board's nine notes take the first nine values.
			int[] colors = new int[]{1, 0, 2, 3, 2, 1, 3, 0, 1, 2, 0, 3};
			var supportedColors = NoteModel.GetSupportedColors();
			foreach (var board in model.Boards) {
				int i = 0;
				foreach (var n in board.Notes) {
                    n.BackgroundColor = supportedColors[colors[i]].ToString();
					i++;
				}
			}
		}

		public static void EmailXml()
		{
			XDocument doc = new XDocument(new XElement("root"));
			foreach (var board in MainModel.GetInstance().Boards) {
                // Each board becomes an element with its id and title as attributes, and its notes
                // become child elements.
                XElement boardel = new XElement("Board", 
                    new XAttribute("id", board.Id),
                    new XAttribute("title", board.Title));
                doc.Root.Add(boardel);
				foreach (var n in board.Notes) {
                    // Notes in any drawer are left out; only notes on the board surface are
                    // exported.
                    if (n.Drawer != null) continue;
					boardel.Add(n.ToXml());
				}
			}
            // The composer is shown with subject, body and recipient filled in, and the user
            // decides whether to send.
            var task = new EmailComposeTask();
			task.Subject = "XML";
			task.Body = doc.ToString();
			task.To = "feedback@mail.example";
			task.Show();
		}
	}
}
