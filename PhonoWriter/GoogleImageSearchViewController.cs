using System;
using System.Collections.Generic;
using System.IO;
using AppKit;
using Foundation;
using Jalmebex.PhonoWriter.Core.Database.Models;
using Jalmebex.PhonoWriter.Core.Models;
using Jalmebex.PhonoWriter.Core.Utils;

namespace Jalmebex.PhonoWriter.Mac
{
	/// <summary>
	/// Lists the pictures found for a word; the double-clicked one becomes the word's custom picture
	/// </summary>
	[Register("GoogleImageSearchViewController")]
	public class GoogleImageSearchViewController : NSViewController
	{
		GoogleImageSearchModel _model;
		public GoogleImageSearchModel Model
		{
			get
			{
				return _model;
			}
			set
			{
				_model = value;
				PicturesTableView.DataSource = new PicturesDataSource { Urls = value.PicturesUrls };
				PicturesTableView.Delegate = new PicturesDelegate { Urls = value.PicturesUrls };
				PicturesTableView.ReloadData();
			}
		}

		public event EventHandler<Word> PictureUpdated;

		[Outlet]
		NSTableView PicturesTableView { get; set; }

		public GoogleImageSearchViewController(IntPtr handle) : base(handle)
		{
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			PicturesTableView.DoubleClick += PicturesTableView_DoubleClick;
		}

		private void PicturesTableView_DoubleClick(object sender, EventArgs e)
		{
			if (PicturesTableView.SelectedRow < 0)
				return;

			var app = App.Current;
			var word = Model.SelectedWord;
			var url = Model.PicturesUrls[(int)PicturesTableView.SelectedRow];

			var image = new Image
			{
				IsUpdated = true,
				FileName = DateTime.Now.ToString("yyyyMMddHHmmss") + Path.GetExtension(new Uri(url).AbsolutePath)
			};
			image.Id = app.DatabaseController.ImagesController.Create(image);
			ImageUtil.Upload(app.Constants.IMAGES_CUSTOM_PATH, url, image);

			word.Image = image.Id;
			app.LanguagesManager.GetLanguage(word.Language).Update(word);

			PictureUpdated?.Invoke(this, word);
			View.Window.Close();
		}

		class PicturesDataSource : NSTableViewDataSource
		{
			public List<string> Urls;

			public override nint GetRowCount(NSTableView tableView)
			{
				return Urls.Count;
			}
		}

		class PicturesDelegate : NSTableViewDelegate
		{
			public List<string> Urls;

			public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
			{
				return new NSTextField { StringValue = Urls[(int)row], Editable = false, Bordered = false };
			}
		}
	}
}
