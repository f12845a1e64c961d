// Stand-in for the Add-in Express ribbon and Office 2007 command-bar controls: components in the module's container
// that a host can walk (Controls) and click (PerformClick) as Office does.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
	[Flags]
	public enum ADXRibbons : long
	{
		msrExcelWorkbook = 1, msrWordDocument = 2, msrPowerPointPresentation = 4,
		msrOutlookExplorer = 8, msrOutlookMailRead = 16, msrOutlookMailCompose = 32
	}

	public enum ADXRibbonXControlSize { Regular, Large }

	/// <summary>What Office hands to a ribbon callback: the control.</summary>
	public interface IRibbonControl { }

	public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

	/// <summary>Common part of the ribbon components: Id, the ribbons it shows on, child controls.</summary>
	public abstract class ADXRibbonComponent : Component, IRibbonControl
	{
		protected ADXRibbonComponent(IContainer AContainer)
		{
			AContainer.Add(this);
			Controls = new List<ADXRibbonComponent>();
		}
		public string Id { get; set; }
		public ADXRibbons Ribbons { get; set; }
		public List<ADXRibbonComponent> Controls { get; private set; }
	}

	public class ADXRibbonTab : ADXRibbonComponent
	{
		public ADXRibbonTab(IContainer AContainer) : base(AContainer) { }
		public string Caption { get; set; }
		public string IdMso { get; set; }
	}

	public class ADXRibbonGroup : ADXRibbonComponent
	{
		public ADXRibbonGroup(IContainer AContainer) : base(AContainer) { }
		public string Caption { get; set; }
		public string InsertBeforeIdMso { get; set; }
	}

	public class ADXRibbonMenuSeparator : ADXRibbonComponent
	{
		public ADXRibbonMenuSeparator(IContainer AContainer) : base(AContainer) { }
	}

	/// <summary>A ribbon item with caption, tips, image and the Tag/Description the add-in keeps its command and DB in.</summary>
	public abstract class ADXRibbonItem : ADXRibbonComponent
	{
		protected ADXRibbonItem(IContainer AContainer) : base(AContainer) { }
		public string Caption { get; set; }
		public string Description { get; set; }
		public int Tag { get; set; }
		public int Image { get; set; }
		public string SuperTip { get; set; }
		public string ScreenTip { get; set; }
		public ADXRibbonXControlSize Size { get; set; }
		public ImageList ImageList { get; set; }
		public Color ImageTransparentColor { get; set; }
		public bool Visible { get; set; }
	}

	public class ADXRibbonMenu : ADXRibbonItem
	{
		public ADXRibbonMenu(IContainer AContainer) : base(AContainer) { }
	}

	/// <summary>A clickable ribbon item: PerformClick raises OnClick as Office's onAction callback does.</summary>
	public abstract class ADXRibbonClickItem : ADXRibbonItem
	{
		protected ADXRibbonClickItem(IContainer AContainer) : base(AContainer) { }
		public event ADXRibbonOnAction_EventHandler OnClick;
		public void PerformClick(bool APressed = false)
		{
			if (OnClick != null) OnClick(this, this, APressed);
		}
	}

	public class ADXRibbonButton : ADXRibbonClickItem
	{
		public ADXRibbonButton(IContainer AContainer) : base(AContainer) { }
	}

	public class ADXRibbonSplitButton : ADXRibbonClickItem
	{
		public ADXRibbonSplitButton(IContainer AContainer) : base(AContainer) { }
	}

	public enum ADXMsoBarPosition { adxMsoBarTop = 1 }
	public enum ADXMsoButtonStyle { adxMsoButtonIcon = 1 }

	public delegate void ADXClick_EventHandler(object sender);

	/// <summary>An Outlook explorer command bar (Outlook 2007); its buttons are laid out left to right.</summary>
	public class ADXOlExplorerCommandBar : Component
	{
		public ADXOlExplorerCommandBar(IContainer AContainer)
		{
			AContainer.Add(this);
			Controls = new ButtonList();
		}
		public string CommandBarName { get; set; }
		public string CommandBarTag { get; set; }
		public bool Temporary { get; set; }
		public ADXMsoBarPosition Position { get; set; }
		public Collection<ADXCommandBarButton> Controls { get; private set; }

		class ButtonList : Collection<ADXCommandBarButton>
		{
			protected override void InsertItem(int index, ADXCommandBarButton item)
			{
				base.InsertItem(index, item);
				for (int i = 0; i < Count; i++) this[i].Left = 4 + 24 * i;
			}
		}
	}

	/// <summary>A command-bar button; Left/Top/Height are its screen position, PerformClick raises Click.</summary>
	public class ADXCommandBarButton : Component
	{
		public ADXCommandBarButton(IContainer AContainer)
		{
			AContainer.Add(this);
			Top = 60;
			Height = 22;
		}
		public string ControlTag { get; set; }
		public Color ImageTransparentColor { get; set; }
		public ADXMsoButtonStyle Style { get; set; }
		public ImageList ImageList { get; set; }
		public bool Temporary { get; set; }
		public int Image { get; set; }
		public string TooltipText { get; set; }
		public int Left { get; internal set; }
		public int Top { get; private set; }
		public int Height { get; private set; }
		public event ADXClick_EventHandler Click;
		public void PerformClick()
		{
			if (Click != null) Click(this);
		}
	}
}
