/*
 * The hidden form behind TBMDAddInsParamObj.AddInsImagesFRM: the image lists of the ribbon/menu buttons (blank
 * placeholders, the art is missing) and the window handle that sends the IPC messages; TBMDIcons indexes them.
 */
using System.Drawing;
using System.Windows.Forms;

namespace VALNENEX.ComAddIns
{
	public enum TBMDIcons
	{
		biBMDFIBU = 4,
		biOutlookAufgabe = 5,
		biTicket = 6,
		biViewLogfile = 7,
		biFieldService = 8
	}

	public class BMDCSAddInsImagesForm : Form
	{
		// 0-2 = ADDINS_Icon, 3 = Info, 4-8 = TBMDIcons
		public const int CONST_IMAGE_COUNT = 9;
		private System.ComponentModel.IContainer components;
		public ImageList VALNENEXImageList16;
		public ImageList VALNENEXImageList32;

		public BMDCSAddInsImagesForm()
		{
			components = new System.ComponentModel.Container();
			VALNENEXImageList16 = new ImageList(components);
			VALNENEXImageList32 = new ImageList(components);
			VALNENEXImageList16.ImageSize = new Size(16, 16);
			VALNENEXImageList32.ImageSize = new Size(32, 32);
			for (int i = 0; i < CONST_IMAGE_COUNT; i++)
			{
				VALNENEXImageList16.Images.Add(new Bitmap(16, 16));
				VALNENEXImageList32.Images.Add(new Bitmap(32, 32));
			}
			ShowInTaskbar = false;
			Text = "VALNENEX Images";
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}
	}
}
