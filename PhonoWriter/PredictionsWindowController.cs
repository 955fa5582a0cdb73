/*
 * Wraps the predictions panel in a floating window and links its toolbar to the shared
 * configuration. Each toggle property reads and writes a Configuration flag, then its On...Changed
 * method swaps the toolbar icon. For definition and picture, that method also pushes the flag into
 * the PredictionsViewController. WindowDidLoad replays every stored flag through these setters to
 * draw the initial state, and relays the view's selection events as the window's own. The
 * remaining IPredictionsWindow members forward to the content view controller or to the NSWindow.
 */
using System;
using Jalmebex.PhonoWriter.Shared;
using Jalmebex.PhonoWriter.Shared.Windows;
using AppKit;
using Foundation;
using ObjCRuntime;
using Jalmebex.PhonoWriter.Core.Utils;
using System.Collections.Generic;

namespace Jalmebex.PhonoWriter.Mac
{
	[Register("PredictionsWindowController")]
	public class PredictionsWindowController : NSWindowController, IPredictionsWindow
	{
		/// <summary>
		/// Resolves the App through the application delegate on each access.
		/// </summary>
		public App PhonoWriter
		{
			get
			{
				return ((AppDelegate)NSApplication.SharedApplication.Delegate).App;
			}
		}

		/// <summary>
		/// Every toggle below reads and writes through this cast to this project's Configuration
		/// type.
		/// </summary>
		Configuration Configuration
		{
			get
			{
				return PhonoWriter.Configuration as Configuration;
			}
		}

		/// <summary>
		/// The storyboard's content controller, or null if it is of another type.
		/// </summary>
		public PredictionsViewController View => ContentViewController as PredictionsViewController;

		public string DefinitionsFont
		{
			get
			{
				return this.View.DefinitionsFont.FontName;
			}
			set
			{
				// Builds a new font from the given name and the current size; naming "Helvetica"
				// keeps a 14 point size at 14.
				this.View.DefinitionsFont = NSFont.FromFontName(value, DefinitionsFontSize);
			}
		}

		public int DefinitionsFontSize
		{
			get
			{
				return (int)this.View.DefinitionsFont.PointSize;
			}
			set
			{
				// Keeps the current font name and changes only the point size. The getter
				// truncates fractional sizes, so 13.5 reads back as 13.
				this.View.DefinitionsFont = NSFont.FromFontName(DefinitionsFont, value);
			}
		}
		
		public bool PredictionsPicture
		{
			get
			{
				return Configuration.PictographicPrediction;
			}
			set
			{
				// Writes to the configuration first, because OnPredictionsPictureChanged reads the
				// flag back from there rather than from value.
				Configuration.PictographicPrediction = value;

				OnPredictionsPictureChanged();
			}
		}

		public bool ListenPredictions
		{
			get
			{
				return Configuration.PredictionsAudition;
			}
			set
			{
				Configuration.PredictionsAudition = value;

				OnPredictionsAuditionChanged();
			}
		}
		
		public bool PredictionsDefinition
		{
			get
			{
				return Configuration.PredictionsDefinition;
			}
			set
			{
				Configuration.PredictionsDefinition = value;

				OnPredictionsDefinitionChanged();
			}
		}

		public bool ListenText
		{
			get
			{
				return Configuration.Reading;
			}
			set
			{
				Configuration.Reading = value;
				OnReadingChanged();
			}
		}

		public bool FollowCaret
		{
			get
			{
				return Configuration.FollowCaret;
			}
			set
			{
				Configuration.FollowCaret = value;
				OnFollowCaretChanged();
			}
		}
		
		public string PredictionsFont
		{
			get
			{
				return this.View.PredictionsFont.FontName;
			}
			set
			{
				View.PredictionsFont = NSFont.FromFontName(value, PredictionsFontSize);
			}
		}

		public int PredictionsFontSize
		{
			get
			{
				return (int)View.PredictionsFont.PointSize;
			}
			set
			{
				View.PredictionsFont = NSFont.FromFontName(PredictionsFont, value);
			}
		}

		public string SelectedPrediction
		{
			get
			{
				return View.SelectedPrediction;
			}
		}

		public bool Shortcuts
		{
			get
			{
				return View.Shortcuts;
			}
			set
			{
				View.Shortcuts = value;
			}
		}

		public event EventHandler<string> PredictionSelected;
		public event EventHandler<string> SelectionDidChange;

		[Outlet]
		NSToolbarItem AuditionToolBarItem { get; set; }

		[Outlet]
		NSToolbarItem ConfigurationToolBarItem { get; set; }

		[Outlet]
		NSToolbarItem DefinitionToolBarItem { get; set; }

		[Outlet]
		NSToolbarItem FollowCaretToolBarItem { get; set; }

		[Outlet]
		NSToolbarItem PictureToolBarItem { get; set; }

		[Outlet]
		NSToolbarItem ReadingToolBarItem { get; set; }

		public PredictionsWindowController(IntPtr handle) : base(handle)
		{
			// AppKit saves and restores the window frame under this name, so position and size
			// carry over between launches.
			WindowFrameAutosaveName = "PHONOWRITER_PREDICTION";
		}

		public void Clear()
		{
			View.Clear();
		}

		protected override void Dispose(bool disposing)
		{
			ReleaseDesignerOutlets();
			base.Dispose(disposing);
		}

		public void Hide()
		{
			Window.OrderOut(this);
		}

		public void ToggleVisibility()
		{
			// Minimizes the window when it is visible and de-minimizes it otherwise.
			Window.SetIsMiniaturized(Window.IsVisible);
		}

		private void OnPredictionsAuditionChanged()
		{
			// Only the icon changes here; the audition flag is not passed to the view.
			AuditionToolBarItem.Image = Configuration.PredictionsAudition ?
                NSImage.ImageNamed("PredictionsAudition.png") : NSImage.ImageNamed("PredictionsAuditionOff.png");
		}

		private void OnPredictionsDefinitionChanged()
		{
			DefinitionToolBarItem.Image = Configuration.PredictionsDefinition ? 
			                                  NSImage.ImageNamed("PredictionsDefinition.png") : 
			                                  NSImage.ImageNamed("PredictionsDefinitionOff.png");

			// Setting ShowDefinition on the view re-runs its definition refresh for the selected
			// word.
			View.ShowDefinition = Configuration.PredictionsDefinition;
		}
		
		private void OnPredictionsPictureChanged()
		{
			PictureToolBarItem.Image = Configuration.PictographicPrediction ?
                NSImage.ImageNamed("PredictionsPicture.png") : NSImage.ImageNamed("PredictionsPictureOff.png");

			View.ShowPicture = Configuration.PictographicPrediction;
		}
		
		private void OnReadingChanged()
		{
			ReadingToolBarItem.Image = Configuration.Reading ? NSImage.ImageNamed("PredictionsReading.png") : NSImage.ImageNamed("PredictionsReadingOff.png");
		}

		private void OnFollowCaretChanged()
		{
			// Uses system symbols rather than bundled images; the ! marks each symbol lookup as
			// non-null for the compiler.
			FollowCaretToolBarItem.Image = Configuration.FollowCaret ? NSImage.GetSystemSymbol("paperplane.fill", "")!
			                                   : NSImage.GetSystemSymbol("paperplane", "")!;
		}

		public override void WindowDidLoad()
		{
			base.WindowDidLoad();

			Window.BackgroundColor = NSColor.ControlBackground;
			// The PopUpMenu level keeps the window above normal windows; SetTopmost can lower it.
			Window.Level = NSWindowLevel.PopUpMenu;

			// Closing the window empties the list and hides the panes, so a reopened window starts
			// blank.
			Window.WillClose += (sender, e) =>
			{
				View.Clear();
			};

			// These two toolbar items start disabled, though their icons still follow the
			// configuration.
			AuditionToolBarItem.Enabled = false;
			ReadingToolBarItem.Enabled = false;

			// Each line assigns the stored value back to its own property only to run the change
			// handler, which sets the toolbar icons and view panes to match the saved
			// configuration.
			PredictionsDefinition = Configuration.PredictionsDefinition;
			PredictionsPicture = Configuration.PictographicPrediction;
			ListenPredictions = Configuration.PredictionsAudition;
			ListenText = Configuration.Reading;
			FollowCaret = Configuration.FollowCaret;

			// Re-raises the view's events from this controller, passing the view on as sender.
			View.PredictionSelected += (object sender, string e) =>
			{
				PredictionSelected(sender, e);
			};

			View.SelectionDidChange += (object sender, string e) => 
			{
				SelectionDidChange(sender, e);
			};
		}
		
		public void SelectNext()
		{
			View.SelectNextPrediction();
		}

		public void SelectPrevious()
		{
			View.SelectPreviousPrediction();
		}

		public void SetPredictions(List<string> predictions)
		{
			View.Predictions = predictions;
		}

		public void SetTopmost(bool topmost)
		{
			// Passing false drops the window to the normal level so other windows can cover it.
			Window.Level = topmost ? NSWindowLevel.PopUpMenu : NSWindowLevel.Normal;
		}

		public void Show()
		{
			Window.MakeKeyAndOrderFront(this);
		}

		public void ShowDialog()
		{
			// Starts a modal session; this call returns only once that session is stopped.
			NSApplication.SharedApplication.RunModalForWindow(Window);
		}

		[Action("AuditionToolBarItem_Clicked:")]
		private void AuditionToolBarItem_Clicked(NSObject sender)
		{
			// Each toolbar action flips its property, and the setter saves the flag and updates
			// the icon.
			ListenPredictions = !ListenPredictions;
		}

		[Action("ConfigurationToolBarItem_Clicked:")]
		private void ConfigurationToolBarItem_Clicked(NSObject sender)
		{
			PhonoWriter.ShowConfiguration();
		}

		[Action("DefinitionToolBarItem_Clicked:")]
		private void DefinitionToolBarItem_Clicked(NSObject sender)
		{
			PredictionsDefinition = !PredictionsDefinition;
		}

		[Action("FollowCaretToolBarItem_Clicked:")]
		private void FollowCaretToolBarItem_Clicked(NSObject sender)
		{
			FollowCaret = !FollowCaret;
		}

		[Action("PictureToolBarItem_Clicked:")]
		private void PictureToolBarItem_Clicked(NSObject sender)
		{
			PredictionsPicture = !PredictionsPicture;
		}

		[Action("ReadingToolBarItem_Clicked:")]
		private void ReadingToolBarItem_Clicked(NSObject sender)
		{
			ListenText = !ListenText;
		}

		/// <summary>
		/// Uses the same dispose-and-null pattern as the view controller, here for the six toolbar
		/// outlets.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (AuditionToolBarItem != null)
			{
				AuditionToolBarItem.Dispose();
				AuditionToolBarItem = null;
			}

			if (ConfigurationToolBarItem != null)
			{
				ConfigurationToolBarItem.Dispose();
				ConfigurationToolBarItem = null;
			}

			if (DefinitionToolBarItem != null)
			{
				DefinitionToolBarItem.Dispose();
				DefinitionToolBarItem = null;
			}

			if (PictureToolBarItem != null)
			{
				PictureToolBarItem.Dispose();
				PictureToolBarItem = null;
			}

			if (FollowCaretToolBarItem != null)
			{
				FollowCaretToolBarItem.Dispose();
				FollowCaretToolBarItem = null;
			}

			if (ReadingToolBarItem != null)
			{
				ReadingToolBarItem.Dispose();
				ReadingToolBarItem = null;
			}
		}
	}
}
