/*
 * Shows one document page at a time in a dockable tool window and keeps the page, zoom, rotation,
 * pan and presentation mode in shared fields. The vertical scroll bar's Value is the current page,
 * or the page pair in facing mode. Most actions change that value or m_displayParams and then call
 * RefreshPreview. RefreshPreview records history and returns early when nothing changed; otherwise
 * it points the web browser at a .chm or .txt file, hands a .pdf to the _pdfview viewer, or queues
 * a bitmap render through form.pdflrf. That render's callback is marshalled to the UI thread with
 * Invoke, where FitImage copies the panned, centred part of pageImage into saveImage for display.
 * SetFileToPreview opens a new file: it resets state, rebuilds the table-of-contents tree and sets
 * the page count before moving to a page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Web;

namespace BookBrowser
{
	public class PreviewControl : ToolWindow
	{
		private MainForm form;

		/// <summary>
		/// Wiring happens after InitializeComponent because every handler below uses
		/// designer-created controls; _pdfview is created and docked into the preview panel only
		/// when PdfTron.IsValid() is true, so otherwise it stays null.
		/// </summary>
		public PreviewControl(MainForm f)
		{
			form = f;

			InitializeComponent();

			// RefreshPreview reads previewBox.Image.Width before drawing, so the box gets the 1x1
			// saveImage here instead of having no image.
			previewBox.Image = saveImage;

			if (PdfTron.IsValid())
			{
				_pdfview = new PDFViewCtrl();
				_pdfview.m_pdfView.Location = new System.Drawing.Point(0, 0);
				_pdfview.m_pdfView.Dock = DockStyle.Fill;
				splitContainer1.Panel2.Controls.Add(_pdfview.m_pdfView);
				_pdfview.ShowNavPanel(false);
			}

			// Start at zoom 1.0, no rotation, no pan and fit-page; Reset restores the first four
			// for every new file but keeps the zoom style.
			m_displayParams.m_zoom = 1.0f;
			m_displayParams.m_rotate = 0;
			m_displayParams.m_panx = 0;
			m_displayParams.m_pany = 0;
			m_displayParams.m_zoomstyle = ZoomStyle.kFitPage;

			// Scroll and resize handlers below stop and restart this timer each time they store
			// m_callback.
			m_timer.Interval = 50; // milliseconds

			webBrowser1.Dock = DockStyle.Fill;
			previewBox.Dock = DockStyle.Fill;

			// m_hideToc starts true, so the table-of-contents pane begins in its hidden state.
			MainForm.ToggleSplitter(splitContainer1, m_hideToc);

			// drag files onto the preview to open them
			this.AllowDrop = true;
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.PreviewControl_DragEnter);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.PreviewControl_DragDrop);

			// tooltip
			tt = new ToolTip();
			tt.UseFading = true;
			tt.BackColor = Color.Black;
			tt.ForeColor = Color.White;
			tt.AutoPopDelay = 5000;

			// Set up toolbar
			toolStrip1.ImageList = new ImageList();
			toolStrip1.ImageList.ImageSize = new System.Drawing.Size(16, 16);
			toolStrip1.ImageList.TransparentColor = Color.FromArgb(255, 192, 192, 192);
			toolStrip1.ImageList.Images.AddStrip(Resource1.Toolbar);

			findBack.ImageIndex = 10;
			findForward.ImageIndex = 11;
			previousPage.ImageIndex = 13;
			nextPage.ImageIndex = 14;

			// Both history buttons stay disabled until AddHistory records a page and the history
			// handlers move through the list.
			nextPage.Enabled = false;
			previousPage.Enabled = false;

			// Wire events -- Visual designer erases event wires, so I do them here.
			previousPage.Click += delegate (object sender, EventArgs e)
			{
				HistoryBackward();
			};

			nextPage.Click += delegate (object sender, EventArgs e)
			{
				HistoryForward();
			};

			zoomOut.ImageIndex = 17;
			zoomOut.Click += delegate (object sender, EventArgs e)
			{
				ZoomOut();
			};

			zoomIn.ImageIndex = 18;
			zoomIn.Click += delegate (object sender, EventArgs e)
			{
				ZoomIn();
			};

			fitPage.ImageIndex = 20;
			fitPage.Click += delegate (object sender, EventArgs e)
			{
				// fitPage and fitWidth check on click, so each clears the other to keep at most
				// one checked; resetting zoom to 1.0 lets the fit style alone set the scale.
				fitWidth.Checked = false;
				m_displayParams.m_zoomstyle = ZoomStyle.kFitPage;
				m_displayParams.m_zoom = 1.0f;
				RefreshPreview();
			};

			fitWidth.ImageIndex = 21;
			fitWidth.Click += delegate (object sender, EventArgs e)
			{
				fitPage.Checked = false;
				m_displayParams.m_zoomstyle = ZoomStyle.kFitWidth;
				m_displayParams.m_zoom = 1.0f;
				RefreshPreview();
			};

			rotateLeft.ImageIndex = 22;
			rotateLeft.Click += delegate (object sender, EventArgs e)
			{
				RotateBy(-90);
				RefreshPreview();
			};

			rotateRight.ImageIndex = 23;
			rotateRight.Click += delegate (object sender, EventArgs e)
			{
				RotateBy(90);
				RefreshPreview();
			};

			enlarge.Click += delegate (object sender, EventArgs e)
			{
				form.TogglePreview();
			};

			hideToC.Click += delegate (object sender, EventArgs e)
			{
				m_hideToc = !m_hideToc;
				MainForm.ToggleSplitter(splitContainer1, m_hideToc);
				// The splitter changes only the preview panel, not this control's
				// DisplayRectangle, so emptying m_prevDisplayRect is what lets the next
				// RefreshPreview render instead of returning early.
				m_prevDisplayRect = Rectangle.Empty;
			};

			single.Click += delegate (object sender, EventArgs e)
			{
				// The page is read before the mode changes because GetPageFromScrollValue depends
				// on the mode: in facing mode value 3 reads as page 5, and after switching to
				// single page the bar is put at 5. SetNumPages runs in between so the new Maximum
				// allows that value.
				int old_page = GetPageFromScrollValue();
				m_presentationMode = PDFViewCtrl.PagePresentationMode.e_single_page;
				SetNumPages();
				m_prevDisplayRect = Rectangle.Empty;
				SetScrollValueFromPage(old_page);
				_pdfview?.SetPagePresentation(m_presentationMode);
			};

			singleCont.Click += delegate (object sender, EventArgs e)
			{
				int old_page = GetPageFromScrollValue();
				m_presentationMode = PDFViewCtrl.PagePresentationMode.e_single_continuous;
				SetNumPages();
				m_prevDisplayRect = Rectangle.Empty;
				SetScrollValueFromPage(old_page);
				_pdfview?.SetPagePresentation(m_presentationMode);
			};

			facing.Click += delegate (object sender, EventArgs e)
			{
				int old_page = GetPageFromScrollValue();
				m_presentationMode = PDFViewCtrl.PagePresentationMode.e_facing;
				SetNumPages();
				m_prevDisplayRect = Rectangle.Empty;
				SetScrollValueFromPage(old_page);
				_pdfview?.SetPagePresentation(m_presentationMode);
			};

			facingCont.Click += delegate (object sender, EventArgs e)
			{
				int old_page = GetPageFromScrollValue();
				m_presentationMode = PDFViewCtrl.PagePresentationMode.e_facing_continuous;
				// Only this mode also zeroes both pan offsets before re-rendering.
				m_displayParams.m_panx = 0;
				m_displayParams.m_pany = 0;
				SetNumPages();
				m_prevDisplayRect = Rectangle.Empty;
				SetScrollValueFromPage(old_page);
				_pdfview?.SetPagePresentation(m_presentationMode);
			};

			// close the renderer when hidden
			DockStateChanged += delegate (object sender, EventArgs e)
			{
				// When the window becomes hidden, form.pdflrf.close() is called.
				if (DockState == WeifenLuo.WinFormsUI.Docking.DockState.Hidden)
					form.pdflrf.close();
			};

			vScrollBar1.ValueChanged += delegate (object sender, EventArgs e)
			{
				// Shows the page number for 1.5 seconds near the right edge; Maximum comes from
				// SetNumPages, so in facing mode both numbers count page pairs.
				tt.Show(string.Format("\n Page {0} of {1} \n", vScrollBar1.Value, vScrollBar1.Maximum), this, Right - 105, Height / 2, 1500);

				// The first change while m_callback is null renders at once and parks a no-op
				// callback; later changes while a callback is set only store RefreshPreview and
				// restart the timer, so a fast drag keeps replacing one pending callback instead
				// of rendering every value.
				if (m_callback == null)
				{
					// smooth scrolling
					RefreshPreview();
					m_timer.Stop();
					m_callback = () => { };
					m_timer.Start();
				}
				else
				{
					// give time for button releases
					m_timer.Stop();
					m_callback = RefreshPreview;
					m_timer.Start();
				}
			};

			KeyPreview = true;

			MainForm.HookSplitterWindow(splitContainer1);

			this.MouseWheel += delegate (object sender, MouseEventArgs e)
			{
				// With Ctrl held the wheel zooms: a negative Delta, the wheel turned towards the
				// user, calls ZoomIn and a positive one ZoomOut.
				if ((ModifierKeys & Keys.Control) > 0)
				{
					if (e.Delta < 0)
						ZoomIn();
					else
						ZoomOut();
				}
				else
				{
					// scroll by half a screen at a time
					ScrollPageY(e.Delta < 0 ? -previewBox.Height : previewBox.Height);
					// Clearing m_callback makes the next scroll-bar change, when ScrollPageY moves
					// to another page, render immediately rather than through the timer.
					m_callback = null;
				}
			};

			// preview shrinks & grows
			previewBox.MouseClick += delegate (object sender, MouseEventArgs e)
			{
				// Taking focus off findText lets ProcessCmdKey apply its single-key shortcuts,
				// which it skips while findText is focused.
				previewBox.Focus();
			};
			previewBox.MouseDoubleClick += delegate (object sender, MouseEventArgs e)
			{
				form.TogglePreview();
				previewBox.Focus();
			};
			previewBox.SizeChanged += delegate (object sender, EventArgs e)
			{
				// smooth scrolling
				m_timer.Stop();
				// Resizes arrive in bursts, so the render is left to the timer rather than run for
				// each size.
				m_callback = RefreshPreview;
				m_timer.Start();
			};

			// ContextMenu
			var cm = new ContextMenuStrip();
			this.ContextMenuStrip = cm;

			cm.Items.Add("Grab Thumbnail", null, delegate (object sender, EventArgs e)
			{
				// AddFile is given the file on screen, so the thumbnail goes to that file's row in
				// the selected document's library, whereas grabThumbButton_Click uses the selected
				// row.
				Library.BooksRow row = form.GetSelectedDoc().GetLibrary().AddFile(m_lastfilename);
				form.UpdateImage(row, previewBox.Image);
			});

			cm.Items.Add("Save Image", null, delegate (object sender, EventArgs e)
			{
				SaveFileDialog saveFileDialog1 = new SaveFileDialog();
				saveFileDialog1.FileName = "image.png";
				if (saveFileDialog1.ShowDialog() == DialogResult.OK)
				{
					previewBox.Image.Save(saveFileDialog1.FileName);
				}
			});

			cm.Items.Add("Add Bookmark", null, delegate (object sender, EventArgs e)
			{
				// The bookmark goes to the file shown, which need not be the selected row.
				Library.BooksRow row = form.GetSelectedDoc().GetLibrary().AddFile(m_lastfilename);
				Library.BookInfoRow info = row.GetBookInfoRows()[0];
				// The current scroll value fills both slots, so value 12 gives the tag Page 12!12;
				// in facing mode that number is the pair index, not the page.
				string bookmark = string.Format("Page {0}!{0}", vScrollBar1.Value);
				info.Bookmarks = Library.AddTag(info.Bookmarks, bookmark);
			});

			cm.Items.Add("Dump Text", null, delegate (object sender, EventArgs e)
			{
				// Start and end page are both the current scroll value, so the text of one page is
				// logged.
				string text = form.pdflrf.grab_text(m_lastfilename, vScrollBar1.Value, vScrollBar1.Value);
				form.Log(text);
			});

			// The Zoom submenu mirrors the toolbar and keyboard fit commands; each resets zoom to
			// 1.0 so the chosen style alone sets the scale.
			var mm = cm.Items.Add("Zoom") as ToolStripMenuItem;
			mm.DropDownItems.Add("Actual Size", null, delegate (object sender, EventArgs e)
			{
				m_displayParams.m_zoomstyle = ZoomStyle.kActualSize;
				m_displayParams.m_zoom = 1.0f;
				RefreshPreview();
			});
			mm.DropDownItems.Add("Fit Width", null, delegate (object sender, EventArgs e)
			{
				m_displayParams.m_zoomstyle = ZoomStyle.kFitWidth;
				m_displayParams.m_zoom = 1.0f;
				RefreshPreview();
			});
			mm.DropDownItems.Add("Fit Height", null, delegate (object sender, EventArgs e)
			{
				m_displayParams.m_zoomstyle = ZoomStyle.kFitHeight;
				m_displayParams.m_zoom = 1.0f;
				RefreshPreview();
			});
			mm.DropDownItems.Add("Fit Page", null, delegate (object sender, EventArgs e)
			{
				m_displayParams.m_zoomstyle = ZoomStyle.kFitPage;
				m_displayParams.m_zoom = 1.0f;
				RefreshPreview();
			});
			mm = cm.Items.Add("Rotate") as ToolStripMenuItem;
			mm.DropDownItems.Add("Clockwise", null, delegate (object sender, EventArgs e)
			{
				RotateBy(90);
				RefreshPreview();
			});
			mm.DropDownItems.Add("Counterclockwise", null, delegate (object sender, EventArgs e)
			{
				RotateBy(-90);
				RefreshPreview();
			});
			mm = cm.Items.Add("Toggle") as ToolStripMenuItem;
			mm.DropDownItems.Add("Toggle Toolbar", null, delegate (object sender, EventArgs e)
			{
				toolStrip1.Visible = !toolStrip1.Visible;
			});
			mm.DropDownItems.Add("Toggle Zoom", null, delegate (object sender, EventArgs e)
			{
				form.TogglePreview();
			});
			mm.DropDownItems.Add("Toggle Scrollbars", null, delegate (object sender, EventArgs e)
			{
				if (vScrollBar1.Visible)
					vScrollBar1.Hide();
				else
					vScrollBar1.Show();
			});
			mm.DropDownItems.Add("Toggle Toc", null, delegate (object sender, EventArgs e)
			{
				m_hideToc = !m_hideToc;
				MainForm.ToggleSplitter(splitContainer1, m_hideToc);
				m_prevDisplayRect = Rectangle.Empty;
			});

			webBrowser1.DocumentCompleted += delegate (object sender, WebBrowserDocumentCompletedEventArgs e)
			{
				// Maps the loaded URL back to a page by asking the renderer for each page's URL in
				// turn and checking for it after the :: separator that RefreshPreview builds; the
				// first match wins. The scroll value is set only when it differs, which raises
				// ValueChanged and a render.
				int numpages = form.pdflrf.grab_numpages(m_lastfilename);
				string u = e.Url.ToString();
				for (int i = 1; i <= numpages; ++i)
				{
					string url = "::" + form.pdflrf.grab_url(m_lastfilename, i, 0, 0);
					if (u.Contains(url))
					{
						if (vScrollBar1.Value != i)
							vScrollBar1.Value = i;
						return;
					}
				}
			};

			// drag selected ROI in pixels (not in screen coordinates)
			previewBox.MouseDown += delegate (object sender, MouseEventArgs e)
			{
				// Only a left press starts a selection; m_sel is kept in screen coordinates from
				// Control.MousePosition, and a non-empty m_sel marks a drag in progress.
				if (e.Button != MouseButtons.Left)
					return;
				m_sel.Location = Control.MousePosition;
				ControlPaint.DrawReversibleFrame(m_sel, Color.Gray, FrameStyle.Dashed);
			};
			previewBox.MouseMove += delegate (object sender, MouseEventArgs e)
			{
				if (m_sel.IsEmpty)
					return;
				// DrawReversibleFrame inverts the screen, so drawing the old frame a second time
				// erases it before the frame at the new size is drawn.
				ControlPaint.DrawReversibleFrame(m_sel, Color.Gray, FrameStyle.Dashed);
				m_sel.Size = new Size(Control.MousePosition) - new Size(m_sel.Location);
				ControlPaint.DrawReversibleFrame(m_sel, Color.Gray, FrameStyle.Dashed);
			};
			previewBox.MouseUp += delegate (object sender, MouseEventArgs e)
			{
				if (m_sel.IsEmpty)
					return;
				ControlPaint.DrawReversibleFrame(m_sel, Color.Gray, FrameStyle.Dashed);
				// p becomes the screen position of the page image's top-left corner: an image
				// smaller than the box is centred, so half the spare width or height is added.
				Point p = previewBox.PointToScreen(previewBox.Location);
				if (pageImage != null && pageImage.Height < previewBox.Height)
					p.Y += (previewBox.Height - pageImage.Height) / 2;
				if (pageImage != null && pageImage.Width < previewBox.Width)
					p.X += (previewBox.Width - pageImage.Width) / 2;

				// A drag up or left gives a negative size; e.g. from (300,200) to (250,260) the
				// size is (-50,60), normalised to X 250, Width 50, Height 60 before shifting by -p
				// into box coordinates.
				Rectangle r = new Rectangle(m_sel.Location, m_sel.Size);
				if (r.Width < 0) { r.X += r.Width; r.Width = -r.Width; }
				if (r.Height < 0) { r.Y += r.Height; r.Height = -r.Height; }
				r.Offset(-p.X, -p.Y);

				// Adding the pan offsets turns box coordinates into coordinates on the full page
				// image; the current scroll value is passed as the page.
				string text = form.pdflrf.grab_text_selection(m_lastfilename, vScrollBar1.Value, m_displayParams.m_panx + r.Left, m_displayParams.m_pany + r.Top, m_displayParams.m_panx + r.Right, m_displayParams.m_pany + r.Bottom);
				form.Log(r.ToString());
				form.Log(text);

				// Emptying m_sel ends the drag, so MouseMove and MouseUp ignore the mouse until
				// the next left press.
				m_sel = Rectangle.Empty;
			};

			// ToC
			tocTreeView.AfterSelect += delegate (object sender, TreeViewEventArgs e)
			{
				// preventValueChange is set while SetFileToPreview selects the first node, so
				// loading a file does not jump to that entry's page.
				if (preventValueChange)
					return;
				// Tag holds the boxed page number stored when the tree was built.
				int number = (int)e.Node.Tag;
				SetPage(number);
			};
		}

		private void PreviewControl_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Only a drop of exactly one file whose extension Library.IsHandledFileType accepts,
			// with form.appSettings.ViewOfficeDocs passed along, shows the copy cursor; anything
			// else is refused.
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
				if (files.Length == 1 && Library.IsHandledFileType(System.IO.Path.GetExtension(files[0]), form.appSettings.ViewOfficeDocs))
					e.Effect = DragDropEffects.Copy;
				else
					e.Effect = DragDropEffects.None;
			}
			else
				e.Effect = DragDropEffects.None;
		}

		private void PreviewControl_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (!e.Data.GetDataPresent(DataFormats.FileDrop))
				return;

			string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
			// The DragEnter check is repeated on the dropped data; an accepted file opens at page
			// 1.
			if (files.Length == 1 && Library.IsHandledFileType(System.IO.Path.GetExtension(files[0]), form.appSettings.ViewOfficeDocs))
			{
				SetFileToPreview(files[0], 1);
				if (Visible) // prevent mousewheel from popping preview
					RefreshPreview();
			}
		}

		private void ZoomIn()
		{
			// Steps up by 0.1 while zoom is at most 2.9, so the top step lands near 3.0; above
			// that the value is kept and RefreshPreview returns early because nothing changed.
			m_displayParams.m_zoom = (m_displayParams.m_zoom <= 2.9f ? m_displayParams.m_zoom + 0.1f : m_displayParams.m_zoom);
			RefreshPreview();
		}

		private void ZoomOut()
		{
			// Zoom moves in steps of 0.1 and stops at 0.1.
			m_displayParams.m_zoom = Math.Max(0.1f, m_displayParams.m_zoom - 0.1f);
			RefreshPreview();
		}

		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
		{
			// Shortcuts are skipped while findText has focus so typed letters reach the search
			// box.
			if (!findText.Focused)
			{
				// Voyager convention
				if ((msg.Msg == 256 || msg.Msg == 260))
				{
					// keyData carries modifier bits, so Ctrl+L matches the case that toggles the
					// preview while plain L rotates.
					switch (keyData)
					{
					// IDM_FIRST_PAGE
					case Keys.Home:
						vScrollBar1.Value = vScrollBar1.Minimum;
						break;
					// IDM_LAST_PAGE
					case Keys.End:
						vScrollBar1.Value = vScrollBar1.Maximum;
						break;
					// IDM_PUSH_BOOKMARK
					case Keys.M:
						// M pushes the current scroll value and T pops back to the latest one; T
						// does nothing on an empty stack, and Reset clears the stack for each new
						// file.
						markers.Push(vScrollBar1.Value);
						break;
					// IDM_POP_BOOKMARK
					case Keys.T:
						if (markers.Count > 0)
							vScrollBar1.Value = markers.Pop();
						break;
					// IDM_NEXT_PAGE_10
					case Keys.N:
						// SetScrollValue clamps, so N at value 995 of 1000 lands on 1000 and B at
						// value 4 lands on Minimum 1.
						SetScrollValue(vScrollBar1.Value + 10);
						break;
					// IDM_PREV_PAGE_10
					case Keys.B:
						SetScrollValue(vScrollBar1.Value - 10);
						break;
					// IDM_ZOOM_FITPAGE
					case Keys.W:
						m_displayParams.m_zoomstyle = ZoomStyle.kFitPage;
						m_displayParams.m_zoom = 1.0f;
						RefreshPreview();
						break;
					// IDM_ZOOM_ACTUALSIZE
					case Keys.A:
						m_displayParams.m_zoomstyle = ZoomStyle.kActualSize;
						m_displayParams.m_zoom = 1.0f;
						RefreshPreview();
						break;
					// IDM_NEXT_PAGE_HALF
					case Keys.Space:
						// Space and Backspace pan by one box height and change page once the pan
						// reaches the image edge, as the mouse wheel does.
						ScrollPageY(-previewBox.Height);
						break;
					// IDM_PREV_PAGE_HALF
					case Keys.Back:
						ScrollPageY(previewBox.Height);
						break;
					case Keys.Next:
						SetScrollValue(vScrollBar1.Value + 1);
						break;
					case Keys.Prior:
						SetScrollValue(vScrollBar1.Value - 1);
						break;
					// IDM_TOGGLE_CONTROLBAR
					case Keys.L | Keys.Control:
					case Keys.F11:
						form.TogglePreview();
						break;
					// IDM_ROTATE_90
					case Keys.L:
						RotateBy(-90);
						RefreshPreview();
						break;
					// IDM_ROTATE_270
					case Keys.R:
						RotateBy(90);
						RefreshPreview();
						break;
						// IDM_PAN_LEFT
					case Keys.Left:
						// A positive delta pans left and a negative one right, in steps of one
						// fortieth of the box width.
						ScrollPageX(previewBox.Width / 40);
						break;
					// IDM_PAN_RIGHT
					case Keys.Right:
						ScrollPageX(-previewBox.Width / 40);
						break;
					// IDM_PAN_DOWN
					case Keys.Up:
						ScrollPageY(previewBox.Height / 40);
						// Returning true marks Up and Down as handled; every other key here still
						// falls through to base.ProcessCmdKey.
						return true;
					// IDM_PAN_UP
					case Keys.Down:
						ScrollPageY(-previewBox.Height / 40);
						return true;
					// IDM_ZOOM_IN
					case Keys.Oemplus:
					case Keys.Add:
						ZoomIn();
						break;
					// IDM_ZOOM_OUT
					case Keys.OemMinus:
					case Keys.Subtract:
						ZoomOut();
						break;
					case Keys.D3 | Keys.Control:
						if ((keyData & Keys.Control) == Keys.Control)
						{
							// IDM_ZOOM_FITWIDTH
							m_displayParams.m_zoomstyle = ZoomStyle.kFitWidth;
							m_displayParams.m_zoom = 1.0f;
							RefreshPreview();
						}
						break;
					case Keys.D1 | Keys.Control:
						if ((keyData & Keys.Control) == Keys.Control)
						{
							m_displayParams.m_zoomstyle = ZoomStyle.kFitPage;
							m_displayParams.m_zoom = 1.0f;
							RefreshPreview();
						}
						break;
					case Keys.D2 | Keys.Control:
						if ((keyData & Keys.Control) == Keys.Control)
						{
							m_displayParams.m_zoomstyle = ZoomStyle.kFitHeight;
							m_displayParams.m_zoom = 1.0f;
							RefreshPreview();
						}
						break;
					}
				}
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		void RotateBy(int deg)
		{
			// Keeps rotation in -90, 0, 90, 180 when stepping by 90: 180 + 90 = 270 wraps to -90,
			// and -90 - 90 = -180 wraps to 180.
			m_displayParams.m_rotate += deg;
			if (m_displayParams.m_rotate < -90)
				m_displayParams.m_rotate = 180;
			if (m_displayParams.m_rotate > 180)
				m_displayParams.m_rotate = -90;
		}

		void ScrollPageX(int delta)
		{
			if (pageImage == null)
				return;
			// A negative delta raises panx while the view's right edge is inside the image; a
			// positive one lowers it while panx is above 0. FitImage then clamps panx and redraws.
			if (delta < 0 && m_displayParams.m_panx + previewBox.Width < pageImage.Width)
			{
				m_displayParams.m_panx -= delta;
				FitImage(true);
			}
			else if (delta > 0 && m_displayParams.m_panx > 0)
			{
				m_displayParams.m_panx -= delta;
				FitImage(true);
			}
		}

		void ScrollPageY(int delta)
		{
			if (pageImage != null)
			{
				// Pan within the current page first, by the same rule as ScrollPageX; only when
				// the view already touches the edge in that direction, or no image exists yet,
				// does the page change below.
				if (delta < 0 && m_displayParams.m_pany + previewBox.Height < pageImage.Height)
				{
					m_displayParams.m_pany -= delta;
					FitImage(true);
					return;
				}
				else if (delta > 0 && m_displayParams.m_pany > 0)
				{
					m_displayParams.m_pany -= delta;
					FitImage(true);
					return;
				}
			}

			// default
			int direction = (delta > 0 ? -1 : 1);
			int val = vScrollBar1.Value + direction;
			if (val >= vScrollBar1.Minimum && val <= vScrollBar1.Maximum)
			{
				// The next page opens at its top. Going back sets pany to 3000, which FitImage
				// lowers to image height minus box height when the new page arrives, so a page
				// image shorter than 3000 plus the box height opens at its bottom.
				if (direction > 0)
					m_displayParams.m_pany = 0;
				else
				{
					// preload bottom on page down
					m_displayParams.m_pany = 3000;
				}
				// Setting Value raises ValueChanged, which renders the new page.
				vScrollBar1.Value = val;
			}
		}

		private void Reset()
		{
			// Called for each new file: zoom, rotation and pan return to defaults while zoom style
			// and presentation mode carry over; clearing pageImage stops panning and selection
			// offsets until the new render, and the bookmark stack and search result are dropped.
			vScrollBar1.Minimum = 1;
			m_displayParams.m_zoom = 1.0f;
			m_displayParams.m_rotate = 0;
			m_displayParams.m_panx = 0;
			m_displayParams.m_pany = 0;
			pageImage = null;
			markers.Clear();
			m_searchResult.Clear();
		}

		private void SetScrollValue(int val)
		{
			// Clamps into Minimum..Maximum; e.g. with Minimum 1, a request for -9 sets 1.
			if (val < vScrollBar1.Minimum)
				vScrollBar1.Value = vScrollBar1.Minimum;
			else if (val > vScrollBar1.Maximum)
				vScrollBar1.Value = vScrollBar1.Maximum;
			else
				vScrollBar1.Value = val;
		}

		public void SetPage(int page)
		{
			// Pages below 1 are raised to 1; the upper bound is left to SetScrollValue's clamp.
			if (page < 1)
				page = 1;
			SetScrollValueFromPage(page);
		}

		private int GetPageFromScrollValue()
		{
			int page = vScrollBar1.Value;
			// In facing mode a scroll value stands for a pair, so value 3 reads back as page 5,
			// the left page of the pair.
			if (m_presentationMode == PDFViewCtrl.PagePresentationMode.e_facing)
				page = 2 * page - 1;

			return page;
		}

		private void SetScrollValueFromPage(int page)
		{
			int value = page;
			// Inverse of GetPageFromScrollValue: in facing mode pages 5 and 6 both give (page + 1)
			// / 2 = 3.
			if (m_presentationMode == PDFViewCtrl.PagePresentationMode.e_facing)
				value = (page + 1) / 2;

			SetScrollValue(value);
			// Assigning an unchanged Value raises no ValueChanged, so the render is requested here
			// explicitly.
			RefreshPreview();
		}

		private void SetNumPages()
		{
			int numpages = form.pdflrf.grab_numpages(m_lastfilename);
			int page = GetPageFromScrollValue();
			// In facing mode the scroll range counts pairs, rounded up: 7 pages give 4 values. A
			// negative count is treated as a failure: the renderer's error text is logged and the
			// range collapses to one value.
			if (m_presentationMode == PDFViewCtrl.PagePresentationMode.e_facing && numpages > 0)
				numpages = (numpages + 1) / 2;

			if (numpages < 0)
			{
				string err = form.pdflrf.get_error_string();
				if (err != null && err.Length > 0)
					form.Log(err, LogLevel.Error);
				vScrollBar1.Maximum = 1;
			}
			else
			{
				vScrollBar1.Maximum = numpages;
			}
		}

		public void SetFileToPreview(string filename, int page)
		{
			// HACK, find a way around this. Visibility events not captured for floating windows.
			// A floating window can be laid out with zero size while hidden; loading then would
			// build the ToC and history for a control that cannot render.
			if (DisplayRectangle.Width == 0 || DisplayRectangle.Height == 0)
				return;

			// Only a change of file resets state and rebuilds the tree; for the same file just the
			// page moves.
			if (m_lastfilename != filename)
			{
				m_lastfilename = filename;
				Reset();

				// only update labels if page number is valid
				// Clearing m_lastfilename causes weirdness clicking from another tab back to library
				if (m_lastfilename.Length == 0 || page == -1)
					return;

				// Change file.
				this.Text = TabText = System.IO.Path.GetFileName(m_lastfilename);

				// Update ToC
				tocTreeView.Nodes.Clear();
				tocTreeView.BeginUpdate();

				// pstack holds the path from the root to the last added node. Before each entry
				// one node is popped per level from the entry's level up to the previous level, so
				// a deeper entry becomes a child of the last node, an equal one its sibling, a
				// shallower one climbs higher. Levels 1, 2, 2, 1 give A at the root, B and C under
				// A, then D at the root.
				var pstack = new Stack<TreeNode>();
				string title;
				int level;
				int pdfpage;
				int prevlevel = 0;
				for (int i = 0; i < form.pdflrf.grab_num_tocentries(m_lastfilename); ++i)
				{
					form.pdflrf.grab_tocentry(m_lastfilename, i, out title, out pdfpage, out level);

					for (int j = level; j <= prevlevel; ++j)
					{
						if (pstack.Count > 0)
							pstack.Pop();
					}

					title = HttpUtility.HtmlDecode(title);

					if (pstack.Count == 0)
						pstack.Push(tocTreeView.Nodes.Add(title));
					else
						pstack.Push(pstack.Peek().Nodes.Add(title));

					pstack.Peek().Tag = pdfpage;

					prevlevel = level;
				}

				// With no entries the splitter is toggled with true regardless of m_hideToc, the
				// value m_hideToc starts with.
				if (tocTreeView.Nodes.Count == 0)
					MainForm.ToggleSplitter(splitContainer1, true);
				else
				{
					// Selecting the first node raises AfterSelect; the flag makes that handler
					// return so the requested page is kept.
					preventValueChange = true;
					tocTreeView.SelectedNode = tocTreeView.Nodes[0];
					preventValueChange = false;
					MainForm.ToggleSplitter(splitContainer1, m_hideToc);
				}

				tocTreeView.EndUpdate();
				// The page count is set before SetPage below so the scroll clamp uses this file's
				// range.
				SetNumPages();
			}

			SetPage(page);
		}

		private void FitImage(bool odd)
		{
			if (pageImage != null)
			{
				// Validate panning
				if (m_displayParams.m_pany + previewBox.Height > pageImage.Height)
					m_displayParams.m_pany = pageImage.Height - previewBox.Height;
				if (m_displayParams.m_pany < 0)
					m_displayParams.m_pany = 0;
				if (m_displayParams.m_panx + previewBox.Width > pageImage.Width)
					m_displayParams.m_panx = pageImage.Width - previewBox.Width;
				if (m_displayParams.m_panx < 0)
					m_displayParams.m_panx = 0;

				// The copy is the overlap of image and box; e.g. a 500x900 image in a 600x400 box
				// copies 500x400, placed 50 pixels from the left and 0 from the top.
				int copyWidth = pageImage.Width < previewBox.Width ? pageImage.Width : previewBox.Width;
				int copyHeight = pageImage.Height < previewBox.Height ? pageImage.Height : previewBox.Height;
				// The offsets that centre a smaller page in the box.
				int destX = (previewBox.Width - copyWidth) / 2;
				int destY = (previewBox.Height - copyHeight) / 2;

				if (m_presentationMode == PDFViewCtrl.PagePresentationMode.e_facing)
				{
					// Facing mode places two pages side by side: with an 800-pixel box and
					// 350-pixel pages, gap is 50, so an odd page is drawn at x 50 and an even page
					// at x 400.
					int gap = (previewBox.Width - 2 * pageImage.Width) / 2;
					destX = (odd ? gap : previewBox.Width / 2);
				}

				Rectangle src = new Rectangle(m_displayParams.m_panx, m_displayParams.m_pany, copyWidth, copyHeight);
				// Drawing goes onto saveImage without clearing it; RefreshPreview clears it to
				// gray before queueing the render, so pages drawn into different halves stay
				// together.
				Graphics g = Graphics.FromImage(saveImage);
				g.DrawImage(pageImage, destX, destY, src, GraphicsUnit.Pixel);

				// Highlight search result
				if (m_searchResult.IsValid())
				{
					g.DrawLine(new Pen(Color.FromArgb(100, Color.Yellow), 10), new Point(m_searchResult.left, m_searchResult.top), new Point(m_searchResult.right, m_searchResult.top));
					m_searchResult.Clear();
				}

				g.Dispose();

				previewBox.Image = saveImage;
			}
		}

		private void RefreshPreview()
		{
			// Nothing renders without a file, while hidden, or when the control has no area.
			if (m_lastfilename.Length == 0 || IsHidden || DisplayRectangle.Width == 0 || DisplayRectangle.Height == 0)
				return;

			// AddHistory returns true only for a file and page pair not seen at the current
			// history position; in that case the page is always rendered. Otherwise the page is
			// rendered when the control's display rectangle or the display parameters changed; an
			// empty m_prevDisplayRect (a history move, a new presentation mode, a ToC toggle)
			// counts as a change.
			if (AddHistory(m_lastfilename, vScrollBar1.Value, true))
			{
				// first time encounter page
			}
			else
			{
				// same as adding history
				if (m_prevDisplayRect != DisplayRectangle)
				{
					m_prevDisplayRect = DisplayRectangle;
				}
				else if (!m_prevDisplayParams.SameAs(m_displayParams))
				{
					m_prevDisplayParams = m_displayParams;
				}
				// NOP
				else
				{
					return;
				}
			}

			// The branch is chosen by file ending with a case-sensitive match, so a name ending
			// .PDF falls through to the local bitmap branch.
			if (m_lastfilename.EndsWith(".chm"))
			{
				vScrollBar1.Show();

				// .chm web preview
				string url = form.pdflrf.grab_url(m_lastfilename, vScrollBar1.Value, 0, 0);
				// The its: address built from the file path, a :: separator and the page's URL
				// from the renderer is what DocumentCompleted later matches back to a page.
				url = "its:" + m_lastfilename + "::" + url;
				form.Log("Opening url " + url);
				webBrowser1.Url = new Uri(url);
				webBrowser1.Show();
				previewBox.Hide();
			}
			else if (m_lastfilename.EndsWith(".txt"))
			{
				vScrollBar1.Show();

				webBrowser1.Url = new Uri(m_lastfilename);
				webBrowser1.Show();
				previewBox.Hide();
			}
			else if (form.appSettings.PdfHandler == PdfHandlerEnum.PdfTron && PdfTron.IsValid() && m_lastfilename.EndsWith(".pdf"))
			{
				// use PdfTron viewer
				if (_pdfview.m_filename != m_lastfilename)
					_pdfview.SetDoc(m_lastfilename);
				else
					_pdfview.SetCurrentPage(vScrollBar1.Value);

				// Rotation is passed on every refresh; for the two fit styles the viewer's
				// resulting zoom is read back into m_displayParams so the saved parameters match
				// what it shows, while other styles leave its view mode unchanged.
				_pdfview.Rotate(m_displayParams.m_rotate);

				switch (m_displayParams.m_zoomstyle)
				{
					case ZoomStyle.kFitWidth:
						_pdfview.SetPageViewMode(PDFViewCtrl.PageViewMode.e_fit_width);
						m_displayParams.m_zoom = (float)_pdfview.GetZoom();
						break;
					case ZoomStyle.kFitPage:
						_pdfview.SetPageViewMode(PDFViewCtrl.PageViewMode.e_fit_page);
						m_displayParams.m_zoom = (float)_pdfview.GetZoom();
						break;
				}

				// toggle controls
				vScrollBar1.Hide();
				// The viewer draws its own page, so the scroll bar, browser and picture box are
				// all hidden.
				webBrowser1.Hide();
				previewBox.Hide();
			}
			else
			{
				// .pdf local preview
				vScrollBar1.Show();

				// The display bitmap is recreated when the box size changes, keeping one bitmap
				// pixel per box pixel, and cleared to gray before the page arrives.
				if (previewBox.Image.Width != previewBox.Width || previewBox.Image.Height != previewBox.Height)
					previewBox.Image = saveImage = new Bitmap(previewBox.Width, previewBox.Height);
				Graphics g = Graphics.FromImage(saveImage);
				g.Clear(Color.Gray);
				g.Dispose();

				// An axis is passed negated when the zoom style does not fit it: for a 600x400 box
				// fit width sends (600, -400), fit height (-600, 400), actual size both negative
				// and fit page both positive.
				int width  = (m_displayParams.m_zoomstyle == ZoomStyle.kFitHeight || m_displayParams.m_zoomstyle == ZoomStyle.kActualSize ? -previewBox.Width  : previewBox.Width);
				int height = (m_displayParams.m_zoomstyle == ZoomStyle.kFitWidth  || m_displayParams.m_zoomstyle == ZoomStyle.kActualSize ? -previewBox.Height : previewBox.Height);

				// Translate the preview_page to server_page
				PdfLrf.TaskType tasktype = PdfLrf.TaskType.kPage;

				int server_page = vScrollBar1.Value;
				// Facing mode asks for a two-page task at half the box width; scroll value 3
				// becomes server page 5, the left page of the pair.
				if (m_presentationMode == PDFViewCtrl.PagePresentationMode.e_facing)
				{
					width  = previewBox.Width / 2;
					height = previewBox.Height;
					tasktype = PdfLrf.TaskType.kPage2;

					server_page = 2*server_page - 1;
				}

				form.pdflrf.queue_page(
					m_lastfilename, server_page, width, height, m_displayParams.m_zoom, m_displayParams.m_rotate, tasktype,
					delegate (Bitmap img, int page, int ms)
					{
						// Invoke runs the handling on the control's thread, where the controls and
						// pageImage are used. A null image shows the box's ErrorImage; otherwise
						// FitImage draws it, into the left half for odd pages and the right half
						// for even ones in facing mode.
						this.Invoke(new MethodInvoker(() =>
						{
							string err = form.pdflrf.get_error_string();
							if (err != null && err.Length > 0)
								form.Log(err, LogLevel.Error);

							pageImage = null;
							if (img != null)
							{
								pageImage = img;
								FitImage((page % 2 == 1));
							}
							else
							{
								previewBox.Image = previewBox.ErrorImage;
							}

							previewBox.Show();
							webBrowser1.Hide();
						}));
					}
				);
			}
		}

		void grabThumbButton_Click(object sender, EventArgs e)
		{
			// Unlike the Grab Thumbnail menu item, this uses the library's selected row and does
			// nothing when none is selected.
			Library.BooksRow row = form.GetSelectedDoc().GetSelectedRow();

			if (row != null)
				form.UpdateImage(row, previewBox.Image);
		}

		void findText_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				form.Log("Searching for " + findText.Text);
				// A successful search leaves m_searchResult set, so the next FitImage draws its
				// highlight after SetPage moves to the result page.
				bool res = form.pdflrf.find_text(m_lastfilename, vScrollBar1.Value, findText.Text, out m_searchResult);
				if (res)
				{
					form.Log("Found search at page " + m_searchResult.page);
					// pop on results page
					SetPage(m_searchResult.page);
				}
			}
		}

		void findForward_Click(object sender, EventArgs e)
		{
			// find_next gets true here and false in findBack_Click; a found result moves to its
			// page the same way as Enter in findText.
			bool res = form.pdflrf.find_next(m_lastfilename, findText.Text, true, out m_searchResult);
			if (res)
			{
				form.Log("Found search at page " + m_searchResult.page);
				// pop on results page
				SetPage(m_searchResult.page);
			}
		}

		void findBack_Click(object sender, EventArgs e)
		{
			bool res = form.pdflrf.find_next(m_lastfilename, findText.Text, false, out m_searchResult);
			if (res)
			{
				form.Log("Found search at page " + m_searchResult.page);
				// pop on results page
				SetPage(m_searchResult.page);
			}
		}

		/// <summary>
		/// One visited file and page; the library flag is stored as given, and RefreshPreview
		/// always passes true.
		/// </summary>
		public class HistoryItem
		{
			public HistoryItem(string f, int p, bool l)
			{
				filename = f;
				page = p;
				library = l;
			}

			public int page;
			public bool library;
			public string filename;
		};

		/// <summary>
		/// m_historyIter counts entries up to and including the current one, so the current entry
		/// is m_history[m_historyIter - 1]. With A1, A2, A3 and the iterator moved back to 2,
		/// showing A2 returns false and keeps A3; showing A5 removes A3, appends A5 and sets the
		/// iterator to 3. A repeat of the last entry also returns false, so only a new page returns
		/// true.
		/// </summary>
		private bool AddHistory(string f, int p, bool l)
		{
			// follows IE behavior
			// When the user has gone back and then visits a new page, the forward entries are
			// dropped, unless the page is the current entry itself.
			if (m_history.Count > m_historyIter)
			{
				if (m_history[m_historyIter - 1].page == p && m_history[m_historyIter - 1].filename == f)
					return false;
				m_history.RemoveRange(m_historyIter, m_history.Count - m_historyIter);
			}
			if (m_history.Count == 0 || (m_history[m_history.Count - 1].filename != f || m_history[m_history.Count - 1].page != p))
			{
				m_history.Add(new HistoryItem(f, p, l));
				// enable back button
				previousPage.Enabled = true;
			}
			else
				return false;

			m_historyIter = m_history.Count;

			return true;
		}

		void HistoryBackward()
		{
			// Moves back only while an earlier entry exists; emptying m_prevDisplayRect makes
			// RefreshPreview render the entry even though AddHistory returns false for it. At the
			// first entry the back button is disabled instead.
			if (m_historyIter > 1)
			{
				--m_historyIter;
				m_prevDisplayRect = Rectangle.Empty;
				// While the window is not visible only the iterator and buttons change.
				if (Visible)
					SetFileToPreview(m_history[m_historyIter - 1].filename, m_history[m_historyIter - 1].page);
				nextPage.Enabled = true;
			}
			else
				previousPage.Enabled = false;
		}
		void HistoryForward()
		{
			// Mirror of HistoryBackward: moves forward while entries remain past the iterator, and
			// disables the forward button at the end.
			if (m_historyIter < m_history.Count)
			{
				++m_historyIter;
				m_prevDisplayRect = Rectangle.Empty;
				if (Visible)
					SetFileToPreview(m_history[m_historyIter - 1].filename, m_history[m_historyIter - 1].page);
				previousPage.Enabled = true;
			}
			else
				nextPage.Enabled = false;
		}

		void ClearHistory()
		{
			m_historyIter = -1;
			m_history.Clear();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout: the toolbar sits in the top panel of toolStripContainer1, whose
		/// content holds a two-column table with the split container (ToC tree left, picture box
		/// and web browser right) and the vertical scroll bar. The bar starts at 1..1000 with
		/// LargeChange 1, so its Value can reach Maximum.
		/// </summary>
		private void InitializeComponent()
		{
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewControl));
		    this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
		    this.splitContainer1 = new System.Windows.Forms.SplitContainer();
		    this.tocTreeView = new System.Windows.Forms.TreeView();
		    this.previewBox = new System.Windows.Forms.PictureBox();
		    this.webBrowser1 = new System.Windows.Forms.WebBrowser();
		    this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
		    this.toolStrip1 = new System.Windows.Forms.ToolStrip();
		    this.hideToC = new System.Windows.Forms.ToolStripButton();
		    this.previousPage = new System.Windows.Forms.ToolStripButton();
		    this.nextPage = new System.Windows.Forms.ToolStripButton();
		    this.findText = new System.Windows.Forms.ToolStripTextBox();
		    this.findBack = new System.Windows.Forms.ToolStripButton();
		    this.findForward = new System.Windows.Forms.ToolStripButton();
		    this.zoomOut = new System.Windows.Forms.ToolStripButton();
		    this.zoomIn = new System.Windows.Forms.ToolStripButton();
		    this.fitPage = new System.Windows.Forms.ToolStripButton();
		    this.fitWidth = new System.Windows.Forms.ToolStripButton();
		    this.rotateLeft = new System.Windows.Forms.ToolStripButton();
		    this.rotateRight = new System.Windows.Forms.ToolStripButton();
		    this.single = new System.Windows.Forms.ToolStripButton();
		    this.singleCont = new System.Windows.Forms.ToolStripButton();
		    this.facing = new System.Windows.Forms.ToolStripButton();
		    this.facingCont = new System.Windows.Forms.ToolStripButton();
		    this.enlarge = new System.Windows.Forms.ToolStripButton();
		    this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
		    ((System.ComponentModel.ISupportInitialize)(this.m_timer)).BeginInit();
		    this.splitContainer1.Panel1.SuspendLayout();
		    this.splitContainer1.Panel2.SuspendLayout();
		    this.splitContainer1.SuspendLayout();
		    ((System.ComponentModel.ISupportInitialize)(this.previewBox)).BeginInit();
		    this.tableLayoutPanel2.SuspendLayout();
		    this.toolStrip1.SuspendLayout();
		    this.toolStripContainer1.ContentPanel.SuspendLayout();
		    this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
		    this.toolStripContainer1.SuspendLayout();
		    this.SuspendLayout();
		    // 
		    // m_timer
		    // 
		    this.m_timer.Enabled = false;
		    // 
		    // vScrollBar1
		    // 
		    this.vScrollBar1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
		    this.vScrollBar1.LargeChange = 1;
		    this.vScrollBar1.Location = new System.Drawing.Point(566, 0);
		    this.vScrollBar1.Maximum = 1000;
		    this.vScrollBar1.Minimum = 1;
		    this.vScrollBar1.Name = "vScrollBar1";
		    this.vScrollBar1.Size = new System.Drawing.Size(16, 520);
		    this.vScrollBar1.TabIndex = 3;
		    this.vScrollBar1.Value = 1;
		    // 
		    // splitContainer1
		    // 
		    this.splitContainer1.BackColor = System.Drawing.Color.LightSlateGray;
		    this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		    this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.splitContainer1.Location = new System.Drawing.Point(0, 0);
		    this.splitContainer1.Margin = new System.Windows.Forms.Padding(0);
		    this.splitContainer1.Name = "splitContainer1";
		    // 
		    // splitContainer1.Panel1
		    // 
		    this.splitContainer1.Panel1.Controls.Add(this.tocTreeView);
		    this.splitContainer1.Panel1MinSize = 0;
		    // 
		    // splitContainer1.Panel2
		    // 
		    this.splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.Control;
		    this.splitContainer1.Panel2.Controls.Add(this.previewBox);
		    this.splitContainer1.Panel2.Controls.Add(this.webBrowser1);
		    this.splitContainer1.Size = new System.Drawing.Size(566, 520);
		    this.splitContainer1.SplitterDistance = 200;
		    this.splitContainer1.SplitterWidth = 6;
		    this.splitContainer1.TabIndex = 3;
		    // 
		    // tocTreeView
		    // 
		    this.tocTreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
		    this.tocTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.tocTreeView.HideSelection = false;
		    this.tocTreeView.Location = new System.Drawing.Point(0, 0);
		    this.tocTreeView.Margin = new System.Windows.Forms.Padding(0);
		    this.tocTreeView.Name = "tocTreeView";
		    this.tocTreeView.Size = new System.Drawing.Size(196, 516);
		    this.tocTreeView.TabIndex = 0;
		    // 
		    // previewBox
		    // 
		    this.previewBox.Anchor = System.Windows.Forms.AnchorStyles.None;
		    this.previewBox.BackColor = System.Drawing.SystemColors.ControlDark;
		    this.previewBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
		    this.previewBox.Location = new System.Drawing.Point(70, 195);
		    this.previewBox.Name = "previewBox";
		    this.previewBox.Size = new System.Drawing.Size(207, 210);
		    this.previewBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
		    this.previewBox.TabIndex = 1;
		    this.previewBox.TabStop = false;
		    // 
		    // webBrowser1
		    // 
		    this.webBrowser1.AllowWebBrowserDrop = false;
		    this.webBrowser1.Location = new System.Drawing.Point(27, 31);
		    this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
		    this.webBrowser1.Name = "webBrowser1";
		    this.webBrowser1.ScriptErrorsSuppressed = true;
		    this.webBrowser1.Size = new System.Drawing.Size(178, 138);
		    this.webBrowser1.TabIndex = 2;
		    // 
		    // tableLayoutPanel2
		    // 
		    this.tableLayoutPanel2.BackColor = System.Drawing.SystemColors.Control;
		    this.tableLayoutPanel2.ColumnCount = 2;
		    this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
		    this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		    this.tableLayoutPanel2.Controls.Add(this.splitContainer1, 0, 0);
		    this.tableLayoutPanel2.Controls.Add(this.vScrollBar1, 1, 0);
		    this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
		    this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
		    this.tableLayoutPanel2.Name = "tableLayoutPanel2";
		    this.tableLayoutPanel2.RowCount = 1;
		    this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
		    this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 520F));
		    this.tableLayoutPanel2.Size = new System.Drawing.Size(582, 520);
		    this.tableLayoutPanel2.TabIndex = 1;
		    // 
		    // toolStrip1
		    // 
		    this.toolStrip1.AllowItemReorder = true;
		    this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
		    this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
		            this.hideToC,
		            this.previousPage,
		            this.nextPage,
		            this.findText,
		            this.findBack,
		            this.findForward,
		            this.zoomOut,
		            this.zoomIn,
		            this.fitPage,
		            this.fitWidth,
		            this.single,
		            this.singleCont,
		            this.facing,
		            this.facingCont,
		            this.rotateRight,
		            this.rotateLeft,
		            this.enlarge});
		    this.toolStrip1.Location = new System.Drawing.Point(3, 0);
		    this.toolStrip1.Name = "toolStrip1";
		    this.toolStrip1.Size = new System.Drawing.Size(511, 25);
		    this.toolStrip1.TabIndex = 0;
		    // 
		    // hideToC
		    // 
		    this.hideToC.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		    this.hideToC.Image = global::BookBrowser.Properties.Resources.FillLeftHS;
		    this.hideToC.ImageTransparentColor = System.Drawing.Color.Black;
		    this.hideToC.Name = "hideToC";
		    this.hideToC.Size = new System.Drawing.Size(23, 22);
		    this.hideToC.Text = "Hide ToC";
		    // 
		    // previousPage
		    // 
		    this.previousPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		    this.previousPage.Image = ((System.Drawing.Image)(resources.GetObject("previousPage.Image")));
		    this.previousPage.ImageTransparentColor = System.Drawing.Color.Magenta;
		    this.previousPage.Name = "previousPage";
		    this.previousPage.Size = new System.Drawing.Size(23, 22);
		    this.previousPage.Text = "Previous Page";
		    // 
		    // nextPage
		    // 
		    this.nextPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		    this.nextPage.Image = ((System.Drawing.Image)(resources.GetObject("nextPage.Image")));
		    this.nextPage.ImageTransparentColor = System.Drawing.Color.Magenta;
		    this.nextPage.Name = "nextPage";
		    this.nextPage.Size = new System.Drawing.Size(23, 22);
		    this.nextPage.Text = "Next Page";
		    // 
		    // findText
		    // 
		    this.findText.Name = "findText";
		    this.findText.Size = new System.Drawing.Size(100, 25);
		    this.findText.ToolTipText = "Find Text";
		    this.findText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.findText_KeyDown);
		    // 
		    // findBack
		    // 
		    this.findBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		    this.findBack.ImageTransparentColor = System.Drawing.Color.Magenta;
		    this.findBack.Name = "findBack";
		    this.findBack.Size = new System.Drawing.Size(23, 22);
		    this.findBack.Text = "Find Back";
		    this.findBack.Click += new System.EventHandler(this.findBack_Click);
		    // 
		    // findForward
		    // 
		    this.findForward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		    this.findForward.Image = ((System.Drawing.Image)(resources.GetObject("findForward.Image")));
		    this.findForward.ImageTransparentColor = System.Drawing.Color.Magenta;
		    this.findForward.Name = "findForward";
		    this.findForward.Size = new System.Drawing.Size(23, 22);
		    this.findForward.Text = "Find Forward";
		    this.findForward.Click += new System.EventHandler(this.findForward_Click);
		    // 
		    // zoomOut
		    // 
		    this.zoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		    this.zoomOut.Image = ((System.Drawing.Image)(resources.GetObject("zoomOut.Image")));
		    this.zoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
		    this.zoomOut.Name = "zoomOut";
		    this.zoomOut.Size = new System.Drawing.Size(23, 22);
		    this.zoomOut.Text = "Zoom Out";
		    // 
		    // zoomIn
		    // 
		    this.zoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		    this.zoomIn.Image = ((System.Drawing.Image)(resources.GetObject("zoomIn.Image")));
		    this.zoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
		    this.zoomIn.Name = "zoomIn";
		    this.zoomIn.Size = new System.Drawing.Size(23, 22);
		    this.zoomIn.Text = "Zoom In";
		    // 
		    // fitPage
		    // 
		    this.fitPage.CheckOnClick = true;
		    this.fitPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		    this.fitPage.Image = ((System.Drawing.Image)(resources.GetObject("fitPage.Image")));
		    this.fitPage.ImageTransparentColor = System.Drawing.Color.Magenta;
		    this.fitPage.Name = "fitPage";
		    this.fitPage.Size = new System.Drawing.Size(23, 22);
		    this.fitPage.Text = "Fit Page";
		    // 
		    // fitWidth
		    // 
		    this.fitWidth.CheckOnClick = true;
		    this.fitWidth.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		    this.fitWidth.Image = ((System.Drawing.Image)(resources.GetObject("fitWidth.Image")));
		    this.fitWidth.ImageTransparentColor = System.Drawing.Color.Magenta;
		    this.fitWidth.Name = "fitWidth";
		    this.fitWidth.Size = new System.Drawing.Size(23, 22);
		    this.fitWidth.Text = "Fit Width";
		    // 
		    // rotateLeft
		    // 
		    this.rotateLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		    this.rotateLeft.Image = ((System.Drawing.Image)(resources.GetObject("rotateLeft.Image")));
		    this.rotateLeft.ImageTransparentColor = System.Drawing.Color.Magenta;
		    this.rotateLeft.Name = "rotateLeft";
		    this.rotateLeft.Size = new System.Drawing.Size(23, 22);
		    this.rotateLeft.Text = "Rotate Left";
		    // 
		    // rotateRight
		    // 
		    this.rotateRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		    this.rotateRight.Image = ((System.Drawing.Image)(resources.GetObject("rotateRight.Image")));
		    this.rotateRight.ImageTransparentColor = System.Drawing.Color.Magenta;
		    this.rotateRight.Name = "rotateRight";
		    this.rotateRight.Size = new System.Drawing.Size(23, 22);
		    this.rotateRight.Text = "Rotate Right";
		    // 
		    // single
		    // 
		    this.single.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		    this.single.Image = ((System.Drawing.Image)(resources.GetObject("single.Image")));
		    this.single.ImageTransparentColor = System.Drawing.Color.Magenta;
		    this.single.Name = "single";
		    this.single.Size = new System.Drawing.Size(23, 22);
		    this.single.Text = "Single";
		    // 
		    // singleCont
		    // 
		    this.singleCont.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		    this.singleCont.Image = ((System.Drawing.Image)(resources.GetObject("singleCont.Image")));
		    this.singleCont.ImageTransparentColor = System.Drawing.Color.Magenta;
		    this.singleCont.Name = "singleCont";
		    this.singleCont.Size = new System.Drawing.Size(23, 22);
		    this.singleCont.Text = "Continuous";
		    // 
		    // facing
		    // 
		    this.facing.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		    this.facing.Image = ((System.Drawing.Image)(resources.GetObject("facing.Image")));
		    this.facing.ImageTransparentColor = System.Drawing.Color.Magenta;
		    this.facing.Name = "facing";
		    this.facing.Size = new System.Drawing.Size(23, 22);
		    this.facing.Text = "Facing";
		    // 
		    // facingCont
		    // 
		    this.facingCont.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		    this.facingCont.Image = ((System.Drawing.Image)(resources.GetObject("facingCont.Image")));
		    this.facingCont.ImageTransparentColor = System.Drawing.Color.Magenta;
		    this.facingCont.Name = "facingCont";
		    this.facingCont.Size = new System.Drawing.Size(23, 22);
		    this.facingCont.Text = "Facing Continuous";
		    // 
		    // enlarge
		    // 
		    this.enlarge.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		    this.enlarge.Image = global::BookBrowser.Properties.Resources.book_addressHS;
		    this.enlarge.ImageTransparentColor = System.Drawing.Color.Black;
		    this.enlarge.Name = "enlarge";
		    this.enlarge.Size = new System.Drawing.Size(23, 22);
		    this.enlarge.Text = "Enlarge";
		    // 
		    // toolStripContainer1
		    // 
		    // 
		    // toolStripContainer1.BottomToolStripPanel
		    // 
		    this.toolStripContainer1.BottomToolStripPanelVisible = false;
		    // 
		    // toolStripContainer1.ContentPanel
		    // 
		    this.toolStripContainer1.ContentPanel.AutoScroll = true;
		    this.toolStripContainer1.ContentPanel.Controls.Add(this.tableLayoutPanel2);
		    this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(582, 520);
		    this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.toolStripContainer1.LeftToolStripPanelVisible = false;
		    this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
		    this.toolStripContainer1.Name = "toolStripContainer1";
		    this.toolStripContainer1.RightToolStripPanelVisible = false;
		    this.toolStripContainer1.Size = new System.Drawing.Size(582, 545);
		    this.toolStripContainer1.TabIndex = 2;
		    this.toolStripContainer1.Text = "toolStripContainer1";
		    // 
		    // toolStripContainer1.TopToolStripPanel
		    // 
		    this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
		    // 
		    // PreviewControl
		    // 
		    this.AutoHidePortion = 0.5D;
		    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		    this.BackColor = System.Drawing.SystemColors.ControlDark;
		    this.ClientSize = new System.Drawing.Size(582, 545);
		    this.Controls.Add(this.toolStripContainer1);
		    this.HelpButton = true;
		    this.Name = "PreviewControl";
		    this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockRight;
		    this.TabText = "Preview";
		    this.Text = "Preview";
		    ((System.ComponentModel.ISupportInitialize)(this.m_timer)).EndInit();
		    this.splitContainer1.Panel1.ResumeLayout(false);
		    this.splitContainer1.Panel2.ResumeLayout(false);
		    this.splitContainer1.ResumeLayout(false);
		    ((System.ComponentModel.ISupportInitialize)(this.previewBox)).EndInit();
		    this.tableLayoutPanel2.ResumeLayout(false);
		    this.toolStrip1.ResumeLayout(false);
		    this.toolStrip1.PerformLayout();
		    this.toolStripContainer1.ContentPanel.ResumeLayout(false);
		    this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
		    this.toolStripContainer1.TopToolStripPanel.PerformLayout();
		    this.toolStripContainer1.ResumeLayout(false);
		    this.toolStripContainer1.PerformLayout();
		    this.ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox previewBox;
		private System.Windows.Forms.WebBrowser webBrowser1;
		/// <summary>
		/// Its Value is the current page, or the page pair in facing mode, and its ValueChanged
		/// drives rendering.
		/// </summary>
		private System.Windows.Forms.VScrollBar vScrollBar1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.TreeView tocTreeView;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripTextBox findText;
		private System.Windows.Forms.ToolStripButton findBack;
		private System.Windows.Forms.ToolStripButton findForward;
		private System.Windows.Forms.ToolStripButton zoomOut;
		private System.Windows.Forms.ToolStripButton zoomIn;
		private System.Windows.Forms.ToolStripButton fitPage;
		private System.Windows.Forms.ToolStripButton fitWidth;
		private System.Windows.Forms.ToolStripButton rotateLeft;
		private System.Windows.Forms.ToolStripButton rotateRight;
		private System.Windows.Forms.ToolStripButton previousPage;
		private System.Windows.Forms.ToolStripButton nextPage;
		private System.Windows.Forms.ToolStripContainer toolStripContainer1;
		private System.Windows.Forms.ToolStripButton enlarge;
		private System.Windows.Forms.ToolStripButton hideToC;
		private System.Windows.Forms.ToolStripButton single;
		private System.Windows.Forms.ToolStripButton singleCont;
		private System.Windows.Forms.ToolStripButton facing;
		private System.Windows.Forms.ToolStripButton facingCont;

		#region NonDesignerItems
	    /// <summary>
	    /// A value type, so assigning m_displayParams to m_prevDisplayParams takes a snapshot that
	    /// later edits leave alone; SameAs compares all five fields, the zoom by exact float
	    /// equality.
	    /// </summary>
	    private struct DisplayParams
		{
			public float m_zoom { get; set; }
			public int m_rotate { get; set; }
			public int m_panx { get; set; }
			public int m_pany { get; set; }
			public ZoomStyle m_zoomstyle { get; set; }

			public bool SameAs(DisplayParams other)
			{
				return m_panx == other.m_panx && m_pany == other.m_pany && m_zoom == other.m_zoom && m_rotate == other.m_rotate && m_zoomstyle == other.m_zoomstyle;
			}
		};

		/// <summary>
		/// Empty means no file; RefreshPreview returns at once in that case.
		/// </summary>
		private string m_lastfilename = "";
		private ToolTip tt;
		private Rectangle m_sel = Rectangle.Empty;
		/// <summary>
		/// The last rendered page bitmap at full size; null before the first render and after
		/// Reset, which makes panning a no-op.
		/// </summary>
		private Bitmap pageImage = null;
		private Stack<int> markers = new Stack<int>();
		private bool m_hideToc = true;
		private SearchResult m_searchResult;
		private bool preventValueChange = false;
		/// <summary>
		/// Null unless PdfTron.IsValid() was true at construction, so the presentation-mode
		/// handlers call it through ?.
		/// </summary>
		private PDFViewCtrl _pdfview;
		private PDFViewCtrl.PagePresentationMode m_presentationMode;
		/// <summary>
		/// Bitmap shown by previewBox and drawn into by FitImage; its 1x1 start size makes the
		/// first local render replace it.
		/// </summary>
		Bitmap saveImage = new Bitmap(1, 1);
		private DisplayParams m_prevDisplayParams = new DisplayParams();
		private DisplayParams m_displayParams = new DisplayParams();
		/// <summary>
		/// Display rectangle at the last render; Rectangle.Empty makes the next RefreshPreview
		/// render.
		/// </summary>
		private Rectangle m_prevDisplayRect = Rectangle.Empty;
		private List<HistoryItem> m_history = new List<HistoryItem>();
		/// <summary>
		/// 1-based position of the current entry in m_history; starts at 0 while the history is
		/// empty.
		/// </summary>
		private int m_historyIter;
		#endregion
	}
}
