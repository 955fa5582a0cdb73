/*
 * Shows a list of word predictions, with an optional definition and picture for the selected one,
 * and reports picks to listeners. Selecting a row looks the prediction up in the current
 * dictionary and stores the result in _selectedWord. It then refreshes the definition and picture
 * panes from that word and raises SelectionDidChange, while a double-click raises
 * PredictionSelected. ShowDefinition and ShowPicture re-run the same refresh with the stored word,
 * so toggling them reflects the current selection. The add-image button opens an image search
 * dialog for the selected word and redraws the picture when that dialog reports an update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using Jalmebex.PhonoWriter.Core.Database.Models;
using Jalmebex.PhonoWriter.Core.Models;
using ObjCRuntime;

namespace Jalmebex.PhonoWriter.Mac
{
	[Register("PredictionsViewController")]
	public class PredictionsViewController : NSViewController
	{
		/// <summary>
		/// Reaches the shared App through the application delegate, so NSApplication's delegate
		/// must be an AppDelegate.
		/// </summary>
		public App App
		{
			get
			{
				return ((AppDelegate)NSApplication.SharedApplication.Delegate).App;
			}
		}

		bool _showDefinition;
		public bool ShowDefinition
		{
			get
			{
				return _showDefinition;
			}
			set
			{
				// Both panes are hidden first; UpdateDefinition reveals them again only when the
				// option is on and the selected word has non-blank definition text.
				_showDefinition = value;
				DefinitionTextView.Hidden = true;
				DefinitionScrollView.Hidden = true;
				UpdateDefinition(_selectedWord);
			}
		}

		public NSFont DefinitionsFont
		{
			get
			{
				return DefinitionTextView.Font;
			}
			set
			{
				DefinitionTextView.Font = value;
			}
		}

		public bool HasSelection => PredictionsTableView.SelectedRowCount > 0;

		bool _showPicture;
		public bool ShowPicture
		{
			get
			{
				return _showPicture;
			}
			set
			{
				_showPicture = value;
				PictoImageView.Hidden = !value;
				// UpdatePicture also sets the add-image button, which stays hidden whenever the
				// picture is off.
				UpdatePicture(_selectedWord);
			}
		}

		List<string> _predictions = null;
		public List<string> Predictions
		{
			get
			{
				return _predictions;
			}
			set
			{
				_predictions = value;
				// Clear hides the whole view, so the next lines must come after it to show the
				// view again for a non-empty list.
				Clear();
				PredictionsTableView.Predictions = value;
				// An empty list leaves the panel hidden; a list of three predictions makes it
				// visible.
				View.Hidden = _predictions.Count == 0;
			}
		}

		public NSFont PredictionsFont
		{
			get
			{
				return PredictionsTableView.Font;
			}
			set
			{
				PredictionsTableView.Font = value;
			}
		}

		public string SelectedPrediction => PredictionsTableView.SelectedPrediction;

		public bool Shortcuts
		{
			get
			{
				return PredictionsTableView.Shortcuts;
			}
			set
			{
				PredictionsTableView.Shortcuts = value;
			}
		}

		public bool Audition = false;

		public event EventHandler<string> PredictionSelected;
		public event EventHandler<string> SelectionDidChange;

		[Outlet]
		NSButton BtnAddImage { get; set; }

		[Outlet]
		NSScrollView DefinitionScrollView { get; set; }

		[Outlet]
		NSTextView DefinitionTextView { get; set; }

		[Outlet]
		WordImageView PictoImageView { get; set; }

		[Outlet]
		PredictionsTableView PredictionsTableView { get; set; }

		public PredictionsViewController(IntPtr handle) : base(handle)
		{
		}

		protected override void Dispose(bool disposing)
		{
			ReleaseDesignerOutlets();
			base.Dispose(disposing);
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			PredictionsTableView.SelectionIsChanging += PredictionsTableView_SelectionDidChange;
			PredictionsTableView.DoubleClick += PredictionsTable_DoubleClick;
			BtnAddImage.Hidden = true;
		}

		public void Clear()
		{
			PictoImageView.Image = null;
			PredictionsTableView.Clear();

			DefinitionTextView.Value = string.Empty;
			DefinitionTextView.Hidden = true;
			DefinitionScrollView.Hidden = true;

			View.Hidden = true;
		}

		public void SelectNextPrediction()
		{
			if (PredictionsTableView.RowCount == 0)
				return;

			// Moves down one row and wraps from the last row to the first; with no selection (row
			// -1) it selects row 0.
			if (PredictionsTableView.SelectedRow < _predictions.Count - 1)
				PredictionsTableView.SelectRow(PredictionsTableView.SelectedRow + 1, false);
			else
				PredictionsTableView.SelectRow(0, false);

			PredictionsTableView.ScrollRowToVisible(PredictionsTableView.SelectedRow);
		}

		public void SelectPreviousPrediction()
		{
			if (PredictionsTableView.RowCount == 0)
				return;

			// Moves up one row and wraps from the first row to the last; with no selection (row
			// -1) it also jumps to the last row.
			if (PredictionsTableView.SelectedRow > 0)
				PredictionsTableView.SelectRow(PredictionsTableView.SelectedRow - 1, false);
			else
				PredictionsTableView.SelectRow(_predictions.Count - 1, false);

			PredictionsTableView.ScrollRowToVisible(PredictionsTableView.SelectedRow);
		}

		private void UpdateDefinition(Word word)
		{
			// Cleared up front so that a disabled option or a missing word never leaves an earlier
			// word's text behind.
			DefinitionTextView.Value = string.Empty;

			if (ShowDefinition && word != null)
			{
				var definition = word.GetDefinition();
				var hasDefinition = definition != null && !string.IsNullOrWhiteSpace(definition.Text);

				DefinitionTextView.Value = hasDefinition ? definition.Text : string.Empty;
				DefinitionTextView.Hidden = !hasDefinition;
				DefinitionScrollView.Hidden = !hasDefinition;
			}
		}

		private void UpdatePicture(Word word)
		{
			if (ShowPicture)
			{
				PictoImageView.Word = word;

				// Without a matched word there is nothing to attach an image to, so the button
				// stays hidden.
				if (word == null)
				{
					BtnAddImage.Hidden = true;
				}
				else
				{
					// The button shows only when the word has no image yet.
					BtnAddImage.Hidden = word.GetImage() != null;
				}
			}
			else
			{
				BtnAddImage.Hidden = true;
			}
		}

		private void PredictionsTable_DoubleClick(object sender, EventArgs e)
		{
			// SelectedRow is -1 when nothing is selected, so a double-click on empty space raises
			// nothing.
			if (PredictionsTableView.SelectedRow == -1)
				return;

			PredictionSelected?.Invoke(this, PredictionsTableView.SelectedPrediction);
		}

		/// <summary>
		/// The dictionary word behind the current selection, or null when the prediction has no
		/// single match; the definition, picture and add-image code all read it.
		/// </summary>
		Word _selectedWord = null;
		private void PredictionsTableView_SelectionDidChange(object sender, string e)
		{
			var prediction = PredictionsTableView.SelectedPrediction;

			_selectedWord = null;

			try
			{
				// The prediction is lowercased before comparing, so "Maison" matches a stored
				// "maison". Single throws on zero or several matches, and the catch turns either
				// case into null.
				_selectedWord = App.LanguagesManager.GetLanguage(App.Configuration.Dictionary).Words.Single(s => s.Text == prediction.ToLower());
			}
			catch 
			{
				_selectedWord = null;
			}

			UpdateDefinition(_selectedWord);
			UpdatePicture(_selectedWord);

			// Raised after the panes are updated, and carries the raw prediction text.
			SelectionDidChange?.Invoke(this, prediction);
		}

		[Action("ImageAdd_Clicked:")]
		private void ImageAdd_Clicked(NSObject sender)
		{
			// The add-image button is only shown when _selectedWord is non-null. When the search
			// returns no pictures, no dialog opens.
			var pictures = Core.Utils.GoogleImageSearchUtil.Search(_selectedWord.Text);
			if (pictures.Count > 0)
			{
				var storyboard = NSStoryboard.FromName("Main", null);

				var window = storyboard.InstantiateControllerWithIdentifier("GoogleImageSearch") as GoogleImageSearchWindow;
				var controller = window.ContentViewController as GoogleImageSearchViewController;

				controller.Model = new GoogleImageSearchModel
				{
					SelectedWord = _selectedWord,
					PicturesUrls = pictures
				};

				// The handler redraws the picture with the word the dialog passes back.
				controller.PictureUpdated += Vc_PictureUpdated;

				// Blocks in a modal session until the dialog's window stops it.
				NSApplication.SharedApplication.RunModalForWindow(window.Window);
			}
		}
		
		private void Vc_PictureUpdated(object sender, Word e)
		{
			UpdatePicture(e);
		}

		/// <summary>
		/// Disposes each outlet and sets it to null; the null checks make repeated calls do
		/// nothing.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (DefinitionScrollView != null)
			{
				DefinitionScrollView.Dispose();
				DefinitionScrollView = null;
			}

			if (DefinitionTextView != null)
			{
				DefinitionTextView.Dispose();
				DefinitionTextView = null;
			}

			if (PictoImageView != null)
			{
				PictoImageView.Dispose();
				PictoImageView = null;
			}

			if (PredictionsTableView != null)
			{
				PredictionsTableView.Dispose();
				PredictionsTableView = null;
			}

			if (BtnAddImage != null)
			{
				BtnAddImage.Dispose();
				BtnAddImage = null;
			}
		}
    }
}
