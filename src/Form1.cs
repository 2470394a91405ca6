/*
 * A word game form in which a background thread reads words.txt from the program folder and
 * gathers every dictionary word that can be spelled from the current word's letters into the
 * anagrams list. Each of the thread's steps is passed to the UI thread through controlInvoker. The
 * player types guesses or taps skin-defined regions of the picture box. checkWord moves each
 * matched word from anagrams to the output box and adds points by word length. revealAnswers lists
 * the rest once the level target, the clock or the Reveal menu ends the round. threadActive blocks
 * a second search, and settings.txt carries the skin, timer and level between runs.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;
using System.IO;
using System.Text.RegularExpressions;

namespace Anagrams {
	public partial class Form1 : System.Windows.Forms.Form
	{
		private Label label2;
		private Label label1;
		/// <summary>
		/// label1 holds the word the search works from; getWord treats empty text as a request for
		/// a random word. label2 shows status and timeDisplay the clock.
		/// </summary>
		private Label timeDisplay;
		/// <summary>
		/// Ranges 1 to 10 from the level menu; the share of found words needed to finish a round is
		/// level * 0.1.
		/// </summary>
		private int level;
		/// <summary>
		/// Correct guesses needed before the remaining answers are revealed; kept at 1 or more.
		/// </summary>
		private int targetCount;
		/// <summary>
		/// Remaining round time, reset to three minutes as each search ends and reduced by one
		/// second per tick.
		/// </summary>
		private TimeSpan time;
		/// <summary>
		/// Words found but not yet guessed, so numCorrect + anagrams.Count is the total found this
		/// round.
		/// </summary>
		private ArrayList anagrams;
		/// <summary>
		/// True from newGame until progressBarEnd; it blocks new games and closing the form.
		/// </summary>
		private bool threadActive;
		private int score, numCorrect;
		/// <summary>
		/// Indexed by word length, so a 5-letter word scores 8; getWord keeps only words shorter
		/// than the table's 21 entries.
		/// </summary>
		private int[] wordLengthPoints =
			{ 0, 1, 2, 3, 5, 8, 12, 16, 20, 34, 40, 46, 52, 60, 70, 80, 90, 110, 140, 180, 250 };
		private ControlInvoker controlInvoker;
		/// <summary>
		/// Key regions of the current skin, replaced on each loadFile.
		/// </summary>
		private ArrayList keys;

		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem New;
		private System.Windows.Forms.MenuItem Restart;
		private System.Windows.Forms.MenuItem Solve;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem timedGame;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem menuItem16;
		private System.Windows.Forms.MenuItem menuLevel1;
		private System.Windows.Forms.MenuItem menuLevel2;
		private System.Windows.Forms.MenuItem menuLevel3;
		private System.Windows.Forms.MenuItem menuLevel4;
		private System.Windows.Forms.MenuItem menuLevel5;
		private System.Windows.Forms.MenuItem menuLevel6;
		private System.Windows.Forms.MenuItem menuLevel7;
		private System.Windows.Forms.MenuItem menuLevel8;
		private System.Windows.Forms.MenuItem menuLevel9;
		private System.Windows.Forms.MenuItem menuLevel10;
		private System.Windows.Forms.MenuItem menuChooseWord;
		private System.Windows.Forms.MenuItem menuChooseSkin;
		private System.Windows.Forms.MenuItem menuLevel;

		/// <summary>
		/// readSkins must fill the skin menu before readSettings checks its items, and the labels
		/// must exist before readSettings calls loadFile, which positions them.
		/// </summary>
		public Form1() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			controlInvoker = new ControlInvoker(this);
			
			label1 = new Label();
			label1.Text = "Anagrams";
		    label1.TextAlign = ContentAlignment.TopCenter;
			label1.BorderStyle = BorderStyle.None;
			this.Controls.Add(label1);

			label2 = new Label();
			label2.Text = "";
		    label2.TextAlign = ContentAlignment.TopCenter;
			label2.BorderStyle = BorderStyle.None;
			this.Controls.Add(label2);

			timeDisplay = new Label();
			timeDisplay.Text = "  :  ";
		    timeDisplay.TextAlign = ContentAlignment.TopCenter;
			timeDisplay.BorderStyle = BorderStyle.None;
			this.Controls.Add(timeDisplay);

			this.pictureBox1.MouseDown += new MouseEventHandler(pictureBox1_MouseDown);
			anagrams = new ArrayList();
			readSkins();
			readSettings();
		}

		/// <summary>
		///    Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ){
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		///    Required method for Designer support - do not modify
		///    the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent(){
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.New = new System.Windows.Forms.MenuItem();
			this.menuChooseWord = new System.Windows.Forms.MenuItem();
			this.Restart = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.Solve = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuChooseSkin = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.timedGame = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem16 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuLevel = new System.Windows.Forms.MenuItem();
			this.menuLevel1 = new System.Windows.Forms.MenuItem();
			this.menuLevel2 = new System.Windows.Forms.MenuItem();
			this.menuLevel3 = new System.Windows.Forms.MenuItem();
			this.menuLevel4 = new System.Windows.Forms.MenuItem();
			this.menuLevel5 = new System.Windows.Forms.MenuItem();
			this.menuLevel6 = new System.Windows.Forms.MenuItem();
			this.menuLevel7 = new System.Windows.Forms.MenuItem();
			this.menuLevel8 = new System.Windows.Forms.MenuItem();
			this.menuLevel9 = new System.Windows.Forms.MenuItem();
			this.menuLevel10 = new System.Windows.Forms.MenuItem();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.timer1 = new System.Windows.Forms.Timer();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem1,
																					  this.menuItem3});
			// 
			// menuItem1
			// 
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.New,
																					  this.menuChooseWord,
																					  this.Restart,
																					  this.menuItem2,
																					  this.Solve});
			this.menuItem1.Text = "Game";
			// 
			// New
			// 
			this.New.Text = "New";
			this.New.Click += new System.EventHandler(this.New_Click);
			// 
			// menuChooseWord
			// 
			this.menuChooseWord.Text = "Choose Word";
			this.menuChooseWord.Click += new System.EventHandler(this.menuChooseWord_Click);
			// 
			// Restart
			// 
			this.Restart.Text = "Restart";
			this.Restart.Click += new System.EventHandler(this.Restart_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "-";
			// 
			// Solve
			// 
			this.Solve.Text = "Reveal";
			this.Solve.Click += new System.EventHandler(this.Solve_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuChooseSkin,
																					  this.menuItem14,
																					  this.timedGame,
																					  this.menuItem5,
																					  this.menuLevel});
			this.menuItem3.Text = "Options";
			// 
			// menuChooseSkin
			// 
			this.menuChooseSkin.Text = "Choose Skin";
			// 
			// menuItem14
			// 
			this.menuItem14.Text = "-";
			// 
			// timedGame
			// 
			this.timedGame.Text = "Timed Game";
			this.timedGame.Click += new System.EventHandler(this.timedGame_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem6,
																					  this.menuItem16,
																					  this.menuItem7});
			this.menuItem5.Text = "Scoring Method";
			// 
			// menuItem6
			// 
			this.menuItem6.Text = "Word Rarity";
			// 
			// menuItem16
			// 
			this.menuItem16.Text = "Timed";
			// 
			// menuItem7
			// 
			this.menuItem7.Text = "Default";
			// 
			// menuLevel
			// 
			this.menuLevel.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuLevel1,
																					  this.menuLevel2,
																					  this.menuLevel3,
																					  this.menuLevel4,
																					  this.menuLevel5,
																					  this.menuLevel6,
																					  this.menuLevel7,
																					  this.menuLevel8,
																					  this.menuLevel9,
																					  this.menuLevel10});
			this.menuLevel.Text = "Level";
			// 
			// menuLevel1
			// 
			this.menuLevel1.Text = "1 (10%)";
			this.menuLevel1.Click += new System.EventHandler(this.menuLevel_Click);
			// 
			// menuLevel2
			// 
			this.menuLevel2.Text = "2 (20%)";
			this.menuLevel2.Click += new System.EventHandler(this.menuLevel_Click);
			// 
			// menuLevel3
			// 
			this.menuLevel3.Text = "3 (30%)";
			this.menuLevel3.Click += new System.EventHandler(this.menuLevel_Click);
			// 
			// menuLevel4
			// 
			this.menuLevel4.Text = "4 (40%)";
			this.menuLevel4.Click += new System.EventHandler(this.menuLevel_Click);
			// 
			// menuLevel5
			// 
			this.menuLevel5.Text = "5 (50%)";
			this.menuLevel5.Click += new System.EventHandler(this.menuLevel_Click);
			// 
			// menuLevel6
			// 
			this.menuLevel6.Text = "6 (60%)";
			this.menuLevel6.Click += new System.EventHandler(this.menuLevel_Click);
			// 
			// menuLevel7
			// 
			this.menuLevel7.Text = "7 (70%)";
			this.menuLevel7.Click += new System.EventHandler(this.menuLevel_Click);
			// 
			// menuLevel8
			// 
			this.menuLevel8.Text = "8 (80%)";
			this.menuLevel8.Click += new System.EventHandler(this.menuLevel_Click);
			// 
			// menuLevel9
			// 
			this.menuLevel9.Text = "9 (90%)";
			this.menuLevel9.Click += new System.EventHandler(this.menuLevel_Click);
			// 
			// menuLevel10
			// 
			this.menuLevel10.Text = "10 (100%)";
			this.menuLevel10.Click += new System.EventHandler(this.menuLevel_Click);
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(16, 72);
			this.textBox1.Size = new System.Drawing.Size(112, 22);
			this.textBox1.Text = "";
			// 
			// textBox2
			// 
			this.textBox2.AcceptsReturn = true;
			this.textBox2.BackColor = System.Drawing.SystemColors.Window;
			this.textBox2.Location = new System.Drawing.Point(136, 72);
			this.textBox2.Multiline = true;
			this.textBox2.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox2.Size = new System.Drawing.Size(88, 120);
			this.textBox2.Text = "";
			this.textBox2.WordWrap = false;
			this.textBox2.GotFocus += new System.EventHandler(this.textBox2_GotFocus);
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(8, 176);
			this.progressBar1.Size = new System.Drawing.Size(224, 16);
			this.progressBar1.Visible = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(64, 208);
			this.pictureBox1.Size = new System.Drawing.Size(120, 64);
			// 
			// timer1
			// 
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// Form1
			// 
			this.ClientSize = new System.Drawing.Size(234, 272);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.textBox2);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.pictureBox1);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Text = "Anagrams";
		}
		#endregion

		/// <summary>
		///    The main entry point for the application.
		/// </summary>
		static void Main() {
			Application.Run(new Form1());
		}
		
		/// <summary>
		/// These small methods run on the UI thread through controlInvoker, with args[0] holding
		/// the value the worker passed.
		/// </summary>
		private void changeWord(Object[] args) {
			label1.Text = (string) args[0];
		}

		private void progressBarInit(Object[] args) {
			progressBar1.Maximum = (int) args[0];
			progressBar1.Visible = true;
			progressBar1.BringToFront();
			progressBar1.Value = 0;
		}

		private void progressBarEnd(Object[] args) {
			// Example: 23 words found at level 3 gives 23 * 0.3 = 6.9, truncated to 6; 5 words at
			// level 1 gives 0, raised to 1 below.
			targetCount = (int) ( (numCorrect + anagrams.Count) * (float) (level * 0.1));
			if (targetCount == 0) {
				targetCount++;
			}
			progressBar1.Visible = false;
			label2.Text = numCorrect.ToString() + " of " + targetCount.ToString()
				+ " (" +(numCorrect+anagrams.Count).ToString() +") found";
			// Cleared before updateTimedGame, which starts the clock only when no search is
			// running.
			threadActive = false;
			updateTimedGame();
			// Guesses are accepted while the search is still adding words, so numCorrect can
			// already meet the target here.
			if (numCorrect >= targetCount) {
				revealAnswers();
			}
			// An empty result starts another game with a random word.
			if (numCorrect + anagrams.Count == 0) {
				newGame("");
			}
		}

		/// <summary>
		/// The clock stops and hides for the whole search.
		/// </summary>
		private void threadStart(Object[] args) {
			timer1.Enabled = false;
			timeDisplay.Visible = false;
		}

		private void readSkins() {
			// Menu text is the file name with its directory and the four-character ".skn"
			// extension removed, so "...\default.skn" becomes "default".
			string programFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			string[] contents = Directory.GetFiles(programFolder, "*.skn");
			string fileName;
			MenuItem item;
			
			foreach(string i in contents) {
				fileName = i;
				while (fileName.IndexOf(Path.DirectorySeparatorChar)>=0) fileName = fileName.Substring(fileName.IndexOf(Path.DirectorySeparatorChar) + 1);
				item = new MenuItem();
				item.Text = fileName.Substring(0, fileName.Length-4);
				item.Click += new EventHandler(this.menuSkin_Click);
				menuChooseSkin.MenuItems.Add(item);
			}
		}

		private void progressBarUpdate(Object[] args) {
			// Called once per thousand words; the final partial block is never added, and
			// progressBarEnd hides the bar anyway.
			progressBar1.Value += (int) args[0];
		}

		private void changeStatus(Object[] args) {
			label2.Text = (string) args[0];
		}

		// The worker: finds every dictionary word that can be spelled from the word's letters.
		private void getWord() {
			controlInvoker.Invoke(new MethodCallInvoker(threadStart));
			controlInvoker.Invoke(new MethodCallInvoker(changeStatus), "Searching...");
			string programFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			// Only lowercase words that wordLengthPoints can score are kept.
			ArrayList words = new ArrayList();
			// One candidate per line.
			StreamReader reader = new StreamReader(programFolder + Path.DirectorySeparatorChar + "words.txt");
			string line;
			while((line = reader.ReadLine()) != null ) {
				if (line.Length < wordLengthPoints.Length && Regex.IsMatch(line, "^[a-z]+$")) {
					words.Add(line);
				}
			}
			reader.Close();
			// Restart and Choose Word put their word into label1 before the thread starts; New
			// leaves it empty.
			string word = label1.Text;
			if (word == "") {
				word = (string) words[new Random().Next(words.Count)];
				controlInvoker.Invoke(new MethodCallInvoker(changeWord), word);
			}
			// The bar's maximum is the filtered word count, which matches the 1000-word steps
			// below.
			controlInvoker.Invoke(new MethodCallInvoker(progressBarInit), words.Count);
			for (int i = 0; i < words.Count; i++) {
				// Each letter of the word may be used once.
				string candidate = (string) words[i];
				string letters = word;
				int j = 0;
				// Each matched letter is removed from the pool. For word "stone", "notes" uses all
				// five letters and matches, while "toss" finds no second s, stops at j = 3 and is
				// rejected.
				while (j < candidate.Length && letters.IndexOf(candidate[j]) >= 0) {
					letters = letters.Remove(letters.IndexOf(candidate[j]), 1);
					j++;
				}
				if (j == candidate.Length) {
					// Adding through the invoker keeps anagrams changed only on the UI thread,
					// where checkWord reads and removes from it.
					controlInvoker.Invoke(delegate(object[] o) { anagrams.Add(o[0]); }, candidate);
				}
				if ((i + 1) % 1000 == 0) {
					controlInvoker.Invoke(new MethodCallInvoker(progressBarUpdate), 1000);
				}
			}
			// Set before progressBarEnd, whose updateTimedGame shows and starts the clock.
			time = new TimeSpan(0, 3, 0);
			controlInvoker.Invoke(new MethodCallInvoker(progressBarEnd));
		}

		// Shows and runs the clock only in a timed game with words left and no search running.
		private void updateTimedGame() {
			if (timedGame.Checked && !threadActive && anagrams.Count > 0) {
				// Two-digit fields, so 2 minutes 5 seconds shows as "02:05".
				timeDisplay.Text = time.Minutes.ToString("0#") + ":" + time.Seconds.ToString("0#");
				timeDisplay.Visible = true;
				timer1.Enabled = true;
			} else {
				timer1.Enabled = false;
				timeDisplay.Visible = false;
			}
		}

		/// <summary>
		/// Reads and clears the entry box; called by the on-screen enter key and by a level change.
		/// </summary>
		private void checkWord() {
			string word = textBox1.Text;
			textBox1.Text = "";
			// No round in progress, so the guess is ignored.
			if (numCorrect + anagrams.Count == 0 && !threadActive) {
				return;
			}
			// The target can already be met after the level is lowered, so the answers are
			// revealed first; that empties anagrams and the guess below cannot match.
			if (numCorrect >= targetCount && !threadActive) {
				revealAnswers();
			}
			// The match is exact and case-sensitive against the lowercase word list, and removal
			// stops a word from scoring twice.
			if (anagrams.Contains(word)) {
				// Moving the selection to the end and replacing it appends the word without
				// resetting the box's scroll position.
				textBox2.SelectionStart = textBox2.Text.Length;
				textBox2.SelectionLength = 0;
				textBox2.SelectedText = word + "\r\n";
				textBox2.SelectionStart = textBox2.Text.Length;
				textBox2.ScrollToCaret();
				anagrams.Remove(word);
				numCorrect = numCorrect + 1;
				// Example: "notes" has length 5 and scores wordLengthPoints[5] = 8.
				int tempScore = wordLengthPoints[word.Length];
				score = score + tempScore;
				label2.Text = numCorrect.ToString() + " of " + targetCount.ToString()
					+ " (" +(numCorrect+anagrams.Count).ToString() +") - Score: " + score.ToString()
					+ " (" + tempScore + ")";
				if (numCorrect >= targetCount && !threadActive) {
					revealAnswers();
				}
			} else {
				label2.Text = numCorrect.ToString() + " of " + targetCount.ToString()
					+ " (" +(numCorrect+anagrams.Count).ToString() +") - Score: " + score.ToString();
			}
		}

		/// <summary>
		/// Appends the unguessed words between dashed lines, then the score, and stops the clock;
		/// clearing anagrams means later guesses find no match.
		/// </summary>
		private void revealAnswers() {
			textBox2.SelectionStart = textBox2.Text.Length;
			textBox2.SelectionLength = 0;
			textBox2.SelectedText = "----------\r\n";
			string output = "";
			foreach (string i in anagrams) {
				output += i + "\r\n";
			}
			output += "----------\r\n";
			output += "Points: " + score.ToString();
			textBox2.SelectedText = output;
			textBox2.ScrollToCaret();
			timer1.Enabled = false;
			timeDisplay.Visible = false;
			anagrams.Clear();
		}

		//menu clicks
		private void New_Click(object sender, EventArgs e) {
			newGame("");
		}

		/// <summary>
		/// Ignored while a search runs. An empty word makes getWord choose one at random. A fresh
		/// ControlInvoker is made each round, and the worker runs at below-normal priority.
		/// </summary>
		private void newGame(string word) {
			if (!threadActive) {
				anagrams.Clear();
				textBox2.Text = "";
				numCorrect = 0;
				label1.Text = word;
				threadActive = true;
				score = 0;
				textBox1.Text = "";
				Thread worker = new Thread(new ThreadStart(getWord));
				controlInvoker = new ControlInvoker(this);
				worker.Priority = ThreadPriority.BelowNormal;
				worker.Start();
			}
		}

		private void Solve_Click(object sender, EventArgs e) {
			revealAnswers();
		}

		/// <summary>
		/// Every mapping that contains the point acts, so overlapping regions each fire. Values
		/// starting with "!" are commands; any other value is inserted at the caret.
		/// </summary>
		private void pictureBox1_MouseDown(object sender, MouseEventArgs e) {
			foreach (ButtonMapping b in keys) {
				if (b.contains(e.X, e.Y)) {
					if (!b.buttonValue.StartsWith("!")) {
						textBox1.SelectedText = b.buttonValue;
					} else {
						switch(b.buttonValue) {
							case "!space!" :
								// Space is appended at the end of the text, not at the caret.
								textBox1.Text = textBox1.Text + " ";
							break;
							case "!backspace!" :
								// With no selection and the caret past the start, the character
								// before the caret is selected, so the deletion below removes it;
								// an existing selection is deleted as is.
								if (textBox1.SelectionLength == 0 && textBox1.SelectionStart - 1 >= 0) {
									textBox1.SelectionStart = textBox1.SelectionStart - 1;
									if (textBox1.Text.Length >= 1) {
										textBox1.SelectionLength = 1;
									}
								}
								textBox1.SelectedText = "";
							break;
							case "!enter!" :
								checkWord();
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads a skin file of comma-separated lines. A first field not starting with "%" is a
		/// key: the value, then "c" or "r", then integer fields. Otherwise the line places a
		/// control as name,left,top,right,bottom, optionally followed by font,size,style,fg,bg.
		/// </summary>
		private void loadFile(string skinName) {
			keys = new ArrayList();
			string programFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			programFolder = programFolder + Path.DirectorySeparatorChar;
			StreamReader reader = new StreamReader(programFolder + skinName + ".skn");
			string line;
			while((line = reader.ReadLine()) != null ) {
				if (line != "") {
					string[] parts = line.Split(new Char[] {','});
					if (!parts[0].StartsWith("%")) {
						if (parts[1].Equals("c")) {
							keys.Add(new CircularButtonMapping(
								int.Parse(parts[2]) , int.Parse(parts[3]) , int.Parse(parts[4]), parts[0]
								));
						}
						if (parts[1].Equals("r")) {
							keys.Add(new RectangularButtonMapping(
								int.Parse(parts[2]) , int.Parse(parts[3]) , int.Parse(parts[4]), int.Parse(parts[5]), parts[0]
								));
						}
					} else {
						
						Font tempFont = new Font(textBox1.Font.Name, 8.0F, FontStyle.Regular);
						Point pos = new Point(int.Parse(parts[1]), int.Parse(parts[2]));
						// Corners become a location and size: 16,72,128,94 gives location (16,72)
						// and size 112x22.
						Size s = new Size(int.Parse(parts[3]) - int.Parse(parts[1]), int.Parse(parts[4]) - int.Parse(parts[2]));
						Color fg = Color.Empty;
						Color bg = Color.Empty;
						// Only ten-field lines carry styling. Any field set to "%default%" keeps
						// the 8-point font in textBox1's face and the control's own colour.
						if (parts.Length == 10) {
							// Colours are six hex digits with an opaque "ff" alpha prepended, so
							// "ff0000" becomes "ffff0000".
							if (parts[8] != "%default%") fg = Color.FromArgb(Convert.ToInt32("ff" + parts[8], 16));
							if (parts[9] != "%default%") bg = Color.FromArgb(Convert.ToInt32("ff" + parts[9], 16));
							if (parts[5] != "%default%") tempFont = new Font(parts[5], 8.0F, FontStyle.Regular);
							if (parts[6] != "%default%") tempFont = new Font(tempFont.Name, int.Parse(parts[6]), FontStyle.Regular);
							if (parts[7] != "%default%") {
								// Style letters combine, so "bi" gives bold italic.
								if (parts[7].IndexOf("b") >= 0) tempFont = new Font(tempFont.Name, tempFont.Size, tempFont.Style | FontStyle.Bold);
								if (parts[7].IndexOf("u") >= 0) tempFont = new Font(tempFont.Name, tempFont.Size, tempFont.Style | FontStyle.Underline);
								if (parts[7].IndexOf("i") >= 0) tempFont = new Font(tempFont.Name, tempFont.Size, tempFont.Style | FontStyle.Italic);
							}
						}
						
						switch(parts[0]) {
							case "%worddisplay%" :
								label1.Location = pos;
								label1.Size = s;
							if (fg != Color.Empty) {
								label1.TextColor = fg;
							}
							if (bg != Color.Empty) {
								label1.BackgroundColor = bg;
							}
							label1.Font = tempFont;
							break;
							case "%progressbar%" :
								progressBar1.Location = pos;
								progressBar1.Size = s;
							break;
							case "%output%" :
								textBox2.Location = pos;
								textBox2.Size = s;
							if (fg != Color.Empty) {
								textBox2.ForeColor = fg;
							}
							if (bg != Color.Empty) {
								textBox2.BackColor = bg;
							}
							textBox2.Font = tempFont;
							break;
							case "%wordentry%" :
								textBox1.Location = pos;
								textBox1.Size = s;
							if (fg != Color.Empty) {
								textBox1.ForeColor = fg;
							}
							if (bg != Color.Empty) {
								textBox1.BackColor = bg;
							}
							textBox1.Font = tempFont;
							break;
							case "%image%" :
								pictureBox1.Location = pos;
								pictureBox1.Size = s;
								Image oldImage = pictureBox1.Image;
								// The new bitmap is assigned before the old one is disposed, so
								// the picture box never holds a disposed image.
								pictureBox1.Image = new Bitmap(programFolder + parts[5]);
								if (oldImage != null) oldImage.Dispose();
								pictureBox1.SendToBack();
							break;
							case "%status%" :
								label2.Location = pos;
								label2.Size = s;
							if (fg != Color.Empty) {
								label2.TextColor = fg;
							}
							if (bg != Color.Empty) {
								label2.BackgroundColor = bg;
							}
							label2.Font = tempFont;
							break;
							case "%timedisplay%" :
								timeDisplay.Location = pos;
								timeDisplay.Size = s;
							if (fg != Color.Empty) {
								timeDisplay.TextColor = fg;
							}
							if (bg != Color.Empty) {
								timeDisplay.BackgroundColor = bg;
							}
							timeDisplay.Font = tempFont;
							break;
						}
					}
				}
			}
			reader.Close();
			// The skin image goes to the back so the other controls draw over it.
			pictureBox1.SendToBack();
			timeDisplay.BringToFront();
			label1.BringToFront();
			label2.BringToFront();
			textBox1.BringToFront();
			textBox2.BringToFront();
			// Reapplies clock visibility to the newly placed timeDisplay.
			updateTimedGame();
		}

		private void textBox2_GotFocus(object sender, EventArgs e) {
			// The output box never keeps focus, and its caret stays at the end so appended text
			// lands after the existing text.
			textBox1.Focus();
			textBox2.SelectionLength = 0;
			textBox2.SelectionStart = textBox2.Text.Length;
		}

		protected override void OnClosing(CancelEventArgs e) {
			// Closing is refused while the worker runs.
			if (threadActive) {
				e.Cancel = true;
				MessageBox.Show("Thread Still Active.  Try again when finished.");
			}
			string programFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			// Writes "skin,<name>" and "level,<menu text>" only for checked items, and always
			// "timer,True" or "timer,False"; readSettings reads the same format.
			StreamWriter settings = new StreamWriter(programFolder + Path.DirectorySeparatorChar + "settings.txt", false);
			foreach (MenuItem i in menuChooseSkin.MenuItems) {
				if (i.Checked) {
					settings.WriteLine("skin," + i.Text);
				}
			}
			settings.WriteLine("timer," + timedGame.Checked.ToString());
			foreach (MenuItem i in menuLevel.MenuItems) {
				if (i.Checked) {
					settings.WriteLine("level," + i.Text);
				}
			}
			settings.Close();
		}

		private void timer1_Tick(object sender, EventArgs e) {
			// Ticks every 1000 ms; at zero the clock stops and the answers are revealed.
			time = time.Subtract(new TimeSpan(0, 0, 0, 1));
			if (time.TotalSeconds == 0) {
				timer1.Enabled = false;
				revealAnswers();
			}
			timeDisplay.Text = time.Minutes.ToString("0#") + ":" + time.Seconds.ToString("0#");
		}

		private void timedGame_Click(object sender, EventArgs e) {
			// Turning the timer off hides the clock at once. Turning it on takes effect when the
			// next search ends.
			timedGame.Checked = !timedGame.Checked;
			if (!timedGame.Checked) {
				updateTimedGame();
			}
		}

		private void Restart_Click(object sender, EventArgs e) {
			newGame(label1.Text);
		}

		private void menuChooseWord_Click(object sender, EventArgs e) {
			newGame(textBox1.Text);
		}

		private void menuLevel_Click(object sender, EventArgs e) {
			MenuItem sendingObject = (MenuItem) sender;
			sendingObject.Checked = true;
			// The first two characters are parsed, so "3 (30%)" gives "3 ", which int.Parse
			// accepts with its trailing space, and "10 (100%)" gives 10.
			level = int.Parse(sendingObject.Text.Substring(0, 2));
			foreach (MenuItem i in sendingObject.Parent.MenuItems) {
				if (i != sendingObject) {
					i.Checked = false;
				}
			}
			// In untimed play the target is recomputed the same way as in progressBarEnd.
			// checkWord then reveals the answers if the lower target is already met, and it also
			// consumes any text in the entry box.
			if (!timedGame.Checked) {
				targetCount = (int) ( (numCorrect + anagrams.Count) * (float) (level * 0.1));
				if (targetCount == 0) {
					targetCount++;
				}
				checkWord();
			}
		}

		private void menuSkin_Click(object sender, EventArgs e) {
			MenuItem sendingObject = (MenuItem) sender;
			// The skin items act as radio buttons: all are unchecked, then the chosen one is
			// checked and loaded.
			foreach (MenuItem i in sendingObject.Parent.MenuItems) {
				i.Checked = false;
			}
			sendingObject.Checked = true;
			loadFile(sendingObject.Text);
			this.Refresh();
		}

		private void readSettings() {
			// Level 1 is the default unless settings.txt names another level menu item.
			level = 1;
			menuLevel1.Checked = true;
			string programFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			if (File.Exists(programFolder + Path.DirectorySeparatorChar + "settings.txt")) {
				StreamReader reader = new StreamReader(programFolder + Path.DirectorySeparatorChar + "settings.txt");
				string line;
				while((line = reader.ReadLine()) != null ) {
					string[] parts = line.Split(new Char[] {','});
					switch(parts[0]) {
						case "skin" :
							foreach (MenuItem i in menuChooseSkin.MenuItems) {
								if (i.Text == parts[1]) {
									i.Checked = true;
								} else {
									i.Checked = false;
								}
							}
							loadFile(parts[1]);
						break;
						case "level" :
							foreach (MenuItem i in menuLevel.MenuItems) {
								if (i.Text == parts[1]) {
									i.Checked = true;
								} else {
									i.Checked = false;
								}
							}
							// The level is parsed from the saved menu text in the same way as
							// menuLevel_Click.
							level = int.Parse(parts[1].Substring(0, 2));
						break;
						case "timer" :
							timedGame.Checked = bool.Parse(parts[1]);
						break;
					}
				}
				reader.Close();
			} else {
				// Without settings.txt the skin named "default" is checked and loaded.
				foreach (MenuItem i in menuChooseSkin.MenuItems) {
					if (i.Text == "default") {
						i.Checked = true;
					} else {
						i.Checked = false;
					}
				}
				loadFile("default");
			}
		}
	}

	/// <summary>
	/// Base for skin key regions. buttonValue is the text a key inserts or a "!command!", and
	/// contains reports no hit unless a subclass overrides it.
	/// </summary>
	abstract class ButtonMapping {
		public string buttonValue;
		
		public virtual bool contains(int x, int y) {
			return false;
		}
	}
}
