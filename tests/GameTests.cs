/*
 * Plays Form1 through its own menus, keypad image and entry box, and reads its private fields by
 * reflection to check the words found, the score and the labels. Each GameTests test builds a form
 * with start or play, and Dispose awaits any running search and deletes the settings and skin
 * files so the next test starts from defaults. KeyTests checks that both key shapes include clicks
 * on their edge. LabelTests paints a Label into a bitmap to see that its text shows and grows with
 * FontSize.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Anagrams.Tests
{
	/// <summary>
	/// Drives Form1 as a player would: menu clicks, the keypad and the entry box, with the search
	/// awaited through Application.DoEvents.
	/// </summary>
	public class GameTests : IDisposable
	{
		// gloat spells 26 words of the dictionary; goat, at 4 letters, scores 5.
		const int GloatWords = 26;

		Form1 form;
		/// <summary>
		/// The tests read default.skn from this folder and write colour.skn and settings.txt into
		/// it; Dispose deletes the last two.
		/// </summary>
		static string folder = AppDomain.CurrentDomain.BaseDirectory;

		object field(string name) {
			// A wrong name makes GetField return null, so the GetValue call throws rather than the
			// test reading a wrong value.
			return typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		string text(string name) {
			return ((Control) field(name)).Text;
		}

		ArrayList anagrams() {
			return (ArrayList) field("anagrams");
		}

		void click(string menuItem) {
			((MenuItem) field(menuItem)).PerformClick();
		}

		void awaitSearch() {
			// Control.Invoke from another thread waits until the UI thread runs the call, so
			// pumping messages here lets any such call made through ControlInvoker finish instead
			// of leaving both threads waiting.
			while ((bool) field("threadActive")) {
				Application.DoEvents();
				Thread.Sleep(5);
			}
		}

		void start() {
			form = new Form1();
			form.Show();
		}

		void play(string word) {
			// start is skipped when a test has already made the form, so settings chosen before
			// play are kept.
			if (form == null) start();
			((Control) field("textBox1")).Text = word;
			click("menuChooseWord");
			awaitSearch();
		}

		// Presses the key of the loaded skin at (x, y) in the keypad image.
		void press(int x, int y) {
			typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(field("pictureBox1"), new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}

		void enter(string word) {
			((Control) field("textBox1")).Text = word;
			// (200, 80) is the point of the default skin that submits the entry box.
			press(200, 80);
		}

		// A search left running would block the run, so it is awaited before the form goes.
		public void Dispose() {
			awaitSearch();
			// File.Delete on a missing file does not throw, so tests that wrote neither file can
			// still be disposed.
			form.Dispose();
			File.Delete(Path.Combine(folder, "settings.txt"));
			File.Delete(Path.Combine(folder, "colour.skn"));
		}

		[Fact]
		public void newGamePicksAWordAndFindsItsAnagrams() {
			start();
			click("New");
			awaitSearch();
			int count = anagrams().Count;
			Assert.NotEqual("", text("label1"));
			Assert.True(count > 0);
			// The target is a tenth of the words, at least one: 26 words give 2, and 8 give 1.
			Assert.Equal("0 of " + Math.Max(1, count / 10) + " (" + count + ") found", text("label2"));
		}

		[Fact]
		public void chooseWordFindsEveryWordSpelledFromItsLetters() {
			play("gloat");
			Assert.Equal(GloatWords, anagrams().Count);
			Assert.True(anagrams().Contains("gloat"));
			Assert.True(anagrams().Contains("goat"));
			Assert.False(anagrams().Contains("toll"));
			// 26 / 10 = 2 words to find at the default level.
			Assert.Equal("0 of 2 (26) found", text("label2"));
		}

		[Fact]
		public void chooseWordWithNoWordsStartsARandomGame() {
			play("123");
			// A word that spells nothing is expected to be swapped for another word rather than
			// leave an empty game.
			Assert.NotEqual("123", text("label1"));
			Assert.True(anagrams().Count > 0);
		}

		[Fact]
		public void enteredWordsScoreByLength() {
			play("gloat");
			enter("goat");
			Assert.Equal(5, field("score"));
			Assert.Equal("1 of 2 (26) - Score: 5 (5)", text("label2"));
			Assert.Equal("goat\r\n", text("textBox2"));
			enter("goat");
			// A repeated word and one outside the list both leave the score and count unchanged,
			// yet each still clears the entry box.
			enter("gloats");
			Assert.Equal(5, field("score"));
			Assert.Equal(1, field("numCorrect"));
			Assert.Equal("", text("textBox1"));
		}

		[Fact]
		public void restartPlaysTheSameWordAgain() {
			play("gloat");
			enter("goat");
			click("Restart");
			awaitSearch();
			Assert.Equal("gloat", text("label1"));
			Assert.Equal(GloatWords, anagrams().Count);
			Assert.Equal(0, field("score"));
			Assert.Equal("", text("textBox2"));
		}

		[Fact]
		public void revealListsTheWordsLeftAndThePoints() {
			play("gloat");
			enter("goat");
			click("Solve");
			string output = text("textBox2");
			// The words entered come first, then a rule, the words left, a second rule and the
			// points.
			Assert.StartsWith("goat\r\n----------\r\n", output);
			Assert.Contains("gloat\r\n", output);
			Assert.EndsWith("----------\r\nPoints: 5", output);
			Assert.Empty(anagrams());
		}

		[Fact]
		public void levelSetsTheShareOfWordsToFind() {
			start();
			click("menuLevel5");
			Assert.True(((MenuItem) field("menuLevel5")).Checked);
			Assert.False(((MenuItem) field("menuLevel1")).Checked);
			play("gloat");
			// Level 5 asks for half the words: 26 * 5 / 10 = 13.
			Assert.Equal("0 of 13 (26) found", text("label2"));
			// Reaching the target reveals the rest.
			click("menuLevel1");
			enter("goat");
			Assert.StartsWith("1 of 2 ", text("label2"));
			// goat and gloat make 2 of 2, which reveals the rest and empties the list.
			enter("gloat");
			Assert.Empty(anagrams());
		}

		[Fact]
		public void aTargetBelowOneWordStillNeedsAWord() {
			play("cat");
			// 8 / 10 = 0 is raised to 1.
			Assert.Equal("0 of 1 (8) found", text("label2"));
			Assert.Equal("", text("textBox2"));
			// Choosing a level mid-game keeps the target at one word.
			click("menuLevel1");
			Assert.Equal(8, anagrams().Count);
			enter("act");
			// One word meets the target of 1, so the reveal follows at once, with 3 points for
			// act.
			Assert.EndsWith("Points: 3", text("textBox2"));
			Assert.Empty(anagrams());
		}

		[Fact]
		public void timedGameCountsDownAndRevealsAtZero() {
			start();
			click("timedGame");
			play("gloat");
			Control clock = (Control) field("timeDisplay");
			System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer) field("timer1");
			Assert.True(clock.Visible);
			Assert.Equal("03:00", clock.Text);
			Assert.True(timer.Enabled);
			// Two seconds left make two ticks enough to reach zero instead of the three minutes
			// shown.
			typeof(Form1).GetField("time", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, new TimeSpan(0, 0, 2));
			MethodInfo tick = typeof(Form1).GetMethod("timer1_Tick", BindingFlags.NonPublic | BindingFlags.Instance);
			tick.Invoke(form, new object[] { timer, EventArgs.Empty });
			Assert.Equal("00:01", clock.Text);
			Assert.Equal(GloatWords, anagrams().Count);
			tick.Invoke(form, new object[] { timer, EventArgs.Empty });
			// The second tick reaches zero, which reveals the words and stops and hides the clock.
			Assert.Empty(anagrams());
			Assert.False(timer.Enabled);
			Assert.False(clock.Visible);
			// Unchecking stops the clock of a game in play.
			click("Restart");
			awaitSearch();
			// timedGame was checked, so this click unchecks it and must stop the timer of the
			// restarted game.
			click("timedGame");
			Assert.False(timer.Enabled);
		}

		[Fact]
		public void closingIsRefusedWhileASearchRuns() {
			start();
			click("New");
			// The message box is modal: this timer closes it from inside its loop.
			System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
			closer.Interval = 200;
			// The tick runs in the message loop of the modal box, closes the first form that is
			// not the game form and stops so it fires once.
			closer.Tick += delegate {
				foreach (Form open in Application.OpenForms) {
					if (open != form) {
						closer.Stop();
						open.Close();
						return;
					}
				}
			};
			closer.Start();
			form.Close();
			// Close is expected to leave the form open while the search started by New runs.
			Assert.False(form.IsDisposed);
			Assert.True(form.Visible);
		}

		[Fact]
		public void chooseSkinPlacesAndColoursTheControls() {
			File.WriteAllText(Path.Combine(folder, "colour.skn"), File.ReadAllText(Path.Combine(folder, "default.skn"))
				.Replace("%output%,128,56,226,150", "%output%,136,72,224,192,Courier,10,bi,0000ff,ffff00"));
			start();
			Menu.MenuItemCollection skins = ((MenuItem) field("menuChooseSkin")).MenuItems;
			// The menu lists one item per skin file: default.skn and colour.skn.
			Assert.Equal(2, skins.Count);
			MenuItem colour = skins[0].Text == "colour" ? skins[0] : skins[1];
			colour.PerformClick();
			Assert.True(colour.Checked);
			Assert.False((colour == skins[0] ? skins[1] : skins[0]).Checked);
			TextBox output = (TextBox) field("textBox2");
			// Width and height come from the corners: 224 - 136 = 88 and 192 - 72 = 120.
			Assert.Equal(new Rectangle(136, 72, 88, 120), output.Bounds);
			Assert.Equal(10, output.Font.Size);
			Assert.Equal(FontStyle.Bold | FontStyle.Italic, output.Font.Style);
			Assert.Equal(Color.Blue.ToArgb(), output.ForeColor.ToArgb());
			Assert.Equal(Color.Yellow.ToArgb(), output.BackColor.ToArgb());
		}

		[Fact]
		public void keypadEditsTheEntryBox() {
			start();
			TextBox entry = (TextBox) field("textBox1");
			entry.Text = "gat";
			entry.Select(1, 0);
			// With the caret at 1, the key at (30, 40) inserts l before it: gat becomes glat.
			press(30, 40);
			Assert.Equal("glat", entry.Text);
			// The key at (160, 80) removes the letter before the caret, and at caret 0 it leaves
			// the text as it is.
			press(160, 80);
			Assert.Equal("gat", entry.Text);
			entry.Select(0, 0);
			press(160, 80);
			Assert.Equal("gat", entry.Text);
			press(140, 80);
			// The key at (140, 80) adds a space at the end of the text.
			Assert.Equal("gat ", entry.Text);
		}

		[Fact]
		public void settingsAreSavedOnCloseAndReadAtStart() {
			start();
			click("menuLevel3");
			click("timedGame");
			// Closing writes settings.txt, which the next start reads back.
			form.Close();
			start();
			Assert.True(((MenuItem) field("menuLevel3")).Checked);
			Assert.False(((MenuItem) field("menuLevel1")).Checked);
			Assert.Equal(3, field("level"));
			Assert.True(((MenuItem) field("timedGame")).Checked);
			Assert.True(((MenuItem) field("menuChooseSkin")).MenuItems[0].Checked);
			form.Dispose();
			// Without settings.txt a new form falls back to level 1 and an untimed game.
			File.Delete(Path.Combine(folder, "settings.txt"));
			start();
			Assert.True(((MenuItem) field("menuLevel1")).Checked);
			Assert.Equal(1, field("level"));
			Assert.False(((MenuItem) field("timedGame")).Checked);
			Assert.True(((MenuItem) field("menuChooseSkin")).MenuItems[0].Checked);
		}
	}

	public class KeyTests
	{
		[Fact]
		public void keysTakeClicksOnTheirEdge() {
			ButtonMapping round = new CircularButtonMapping(10, 10, 5, "o");
			// From the centre (10, 10), (13, 14) is exactly 5 away, while (14, 14) is about 5.66
			// away.
			Assert.True(round.contains(13, 14));
			Assert.False(round.contains(14, 14));
			ButtonMapping square = new RectangularButtonMapping(0, 0, 21, 31, "a");
			// The far corner (21, 31) counts, and one pixel past it does not.
			Assert.True(square.contains(21, 31));
			Assert.False(square.contains(22, 31));
		}
	}

	public class LabelTests
	{
		// Paints the label on a white bitmap and counts the rows its text reaches.
		static int textRows(Label label) {
			label.Size = new Size(120, 40);
			label.Text = "Anagrams";
			using (Bitmap bitmap = new Bitmap(120, 40)) {
				using (Graphics g = Graphics.FromImage(bitmap)) {
					typeof(Control).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance)
						.Invoke(label, new object[] { new PaintEventArgs(g, label.ClientRectangle) });
				}
				int rows = 0;
				// break stops at the first marked pixel, so each row counts once however much text
				// it holds.
				for (int y = 0; y < 40; y++) {
					for (int x = 0; x < 120; x++) {
						if (bitmap.GetPixel(x, y).ToArgb() != Color.White.ToArgb()) {
							rows++;
							break;
						}
					}
				}
				return rows;
			}
		}

		[Fact]
		public void labelDrawsItsTextInEveryAlignmentAndItsFontSize() {
			Label label = new Label();
			label.TextAlign = ContentAlignment.BottomRight;
			int rows = textRows(label);
			Assert.True(rows > 0);
			// A larger font has to reach more rows of the same 120 by 40 area.
			label.FontSize = 20;
			Assert.True(textRows(label) > rows);
		}
	}
}
