/*
 * A window control that draws its own label: it fills the whole client area with its background
 * colour, draws an optional one-pixel border, and places the text by its horizontal alignment. It
 * then raises labelPaint, so handlers draw on top of the label. Clicks are passed on through
 * labelClick, and any text change repaints at once.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Anagrams
{
	class Label : Control
	{
		public event EventHandler labelClick;
		public event PaintEventHandler labelPaint;

		BorderStyle borderStyle = BorderStyle.None;
		ContentAlignment textAlignment = ContentAlignment.TopLeft;

		string fontName = "Tahoma";
		int fontSize = 10;
		System.Drawing.FontStyle fontStyle = FontStyle.Regular;

		/// <summary>
		/// Starts out matching fontName, fontSize and fontStyle; the three setters below each
		/// rebuild it with one attribute swapped.
		/// </summary>
		Font labelFont = (new Font("Tahoma",10,FontStyle.Regular));
		Color textColor = Color.Black;
		Color backgroundColor = Color.White;

		public override Font Font
		{
			get
			{
				return labelFont;
			}
			set
			{
				labelFont = value;
			}
		}

		public Color TextColor
		{
			get
			{
				return textColor;
			}
			set
			{
				textColor = value;
			}
		}

		public Color BackgroundColor
		{
			get
			{
				return backgroundColor;
			}
			set
			{
				backgroundColor = value;
			}
		}

		public BorderStyle BorderStyle
		{
			get
			{
				return borderStyle;
			}
			set
			{
				borderStyle = value;
			}
		}

		public string FontName
		{
			get
			{
				return fontName;
			}
			set
			{
				fontName = value;
				// Builds a new Font, keeping the current size and style.
				labelFont = new Font(value, labelFont.Size, labelFont.Style);
			}
		}

		public int FontSize
		{
			get
			{
				return fontSize;
			}
			set
			{
				fontSize = value;
				labelFont = new Font(labelFont.Name, value, labelFont.Style);
			}
		}

		public System.Drawing.FontStyle FontStyle
		{
			get
			{
				return fontStyle;
			}
			set
			{
				fontStyle = value;
				labelFont = new Font(labelFont.Name, labelFont.Size, value);
			}
		}

		public ContentAlignment TextAlign
		{
			get
			{
				return textAlignment;
			}
			set
			{
				textAlignment = value;
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics g = pe.Graphics;
			
			Pen p = new Pen(Color.Black);
			SolidBrush s = new SolidBrush(textColor);
			// A separate copy is drawn with and disposed at the end, so labelFont itself stays
			// usable.
			Font f = new Font(labelFont.Name,labelFont.Size,labelFont.Style); 
			
			SolidBrush b = new SolidBrush(backgroundColor);
			Region r = new Region(this.ClientRectangle);
			g.FillRegion(b, r);

			// Fixed3D gets the same flat rectangle as FixedSingle; the width and height minus one
			// keep the right and bottom edges inside the client area.
			if(BorderStyle == BorderStyle.FixedSingle)
				g.DrawRectangle(p, 0, 0, this.Width - 1, this.Height - 1);
			else if(BorderStyle == BorderStyle.Fixed3D)
				g.DrawRectangle(p, 0, 0, this.Width - 1, this.Height - 1);

			SizeF stringSize = g.MeasureString(Text, f);

			// The text is centred vertically for every alignment; only its horizontal part counts.
			switch(textAlignment)
			{
				case ContentAlignment.TopCenter:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.BottomCenter:
					// Width 100 and text 40 wide put the text at x = 30.
					g.DrawString(this.Text, f, s, (this.Width - stringSize.Width)/2, (this.Height - stringSize.Height)/2);
					break;
				case ContentAlignment.TopLeft:
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.BottomLeft:
					// A 2 pixel inset from the left edge; the right alignments use the same inset on
					// the right.
					g.DrawString(this.Text, f, s, 2, (this.Height - stringSize.Height)/2); 
					break;
				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					// If the text is wider than the control, x goes negative and the start of the
					// text is cut off.
					g.DrawString(this.Text, f, s, this.Width - stringSize.Width - 2, (this.Height - stringSize.Height)/2);
					break;
			}
			p.Dispose();
			s.Dispose();
			f.Dispose();
			b.Dispose();
			r.Dispose();
			
			// Raised after the label's own drawing, so a handler paints over the text.
			if(labelPaint != null)
				labelPaint(this, pe);
			base.OnPaint(pe);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			// Refresh repaints at once instead of waiting for a later paint message.
			Refresh();
			base.OnTextChanged(e);
		}

		protected override void OnClick(EventArgs e)
		{
			if(labelClick != null)
				labelClick(this, e);
			base.OnClick(e);
		}

		/// <summary>
		/// Left empty because OnPaint fills the whole client rectangle itself; the base background
		/// erase would just be painted over.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			//keep!
		}
	}
}
