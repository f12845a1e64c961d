// Stand-in for the Add-in Express event components: ADXOutlookAppEvents / ADXWordAppEvents forward the host application's
// events once the module is connected; ADXOutlookItemsEvents forwards a folder's ItemAdd to ProcessItemAdd.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Outlook = Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;

namespace AddinExpress.MSO
{
	/// <summary>
	/// This stub gives ADXCancelEventArgs no Cancel flag, unlike Add-in Express, whose handlers set
	/// e.Cancel to stop the operation; so ItemSend and DocumentBeforeSave handlers here cannot stop
	/// a send or a save.
	/// </summary>
	public class ADXCancelEventArgs : EventArgs
	{
	}

	public class ADXOlItemSendEventArgs : ADXCancelEventArgs
	{
		public ADXOlItemSendEventArgs(object AItem) { Item = AItem; }
		public object Item { get; private set; }
	}

	public class ADXHostBeforeSaveEventArgs : ADXCancelEventArgs
	{
		public ADXHostBeforeSaveEventArgs(object AHostObject) { HostObject = AHostObject; }
		public object HostObject { get; private set; }
	}

	public delegate void ADXOlItemSend_EventHandler(object sender, ADXOlItemSendEventArgs e);
	public delegate void ADXOlInspector_EventHandler(object sender, object inspector, string folderName);
	public delegate void ADXHostBeforeSave_EventHandler(object sender, ADXHostBeforeSaveEventArgs e);
	public delegate void ADXHostActiveObject_EventHandler(object sender, object hostObj);

	/// <summary>An application-events component: the module hooks it to the host application on connection and unhooks it on shutdown.</summary>
	public abstract class ADXAppEvents : Component
	{
		protected readonly List<Action> FUnhook = new List<Action>();

		protected ADXAppEvents(IContainer AContainer) { AContainer.Add(this); }

		internal abstract void Connect(object AApplication);

		internal void Disconnect()
		{
			foreach (Action lUnhook in FUnhook) lUnhook();
			FUnhook.Clear();
		}
	}

	/// <summary>Outlook application events: ItemSend, Quit, InspectorClose (every inspector, with its item's folder name).</summary>
	public class ADXOutlookAppEvents : ADXAppEvents
	{
		public ADXOutlookAppEvents(IContainer AContainer) : base(AContainer) { }

		public event ADXOlItemSend_EventHandler ItemSend;
		public event EventHandler Quit;
		public event ADXOlInspector_EventHandler InspectorClose;

		internal override void Connect(object AApplication)
		{
			Outlook.Application lApp = AApplication as Outlook.Application;
			if (lApp == null) return;
			Outlook.ApplicationEvents_11_ItemSendEventHandler lSend = DoItemSend;
			Outlook.ApplicationEvents_11_QuitEventHandler lQuit = DoQuit;
			Outlook.InspectorsEvents_NewInspectorEventHandler lNew = HookInspector;
			lApp.ItemSend += lSend;
			((Outlook.ApplicationEvents_11_Event)lApp).Quit += lQuit;
			lApp.Inspectors.NewInspector += lNew;
			FUnhook.Add(() => { lApp.ItemSend -= lSend; ((Outlook.ApplicationEvents_11_Event)lApp).Quit -= lQuit; lApp.Inspectors.NewInspector -= lNew; });
		}

		/// <summary>
		/// The stub never sets Outlook's Cancel argument, so nothing a handler does here holds back
		/// the item.
		/// </summary>
		void DoItemSend(object Item, ref bool Cancel)
		{
			if (ItemSend != null) ItemSend(this, new ADXOlItemSendEventArgs(Item));
		}

		void DoQuit()
		{
			if (Quit != null) Quit(this, EventArgs.Empty);
		}

		void HookInspector(Outlook.Inspector AInspector)
		{
			Outlook.InspectorEvents_10_CloseEventHandler lClose = null;
			lClose = () =>
			{
				((Outlook.InspectorEvents_10_Event)AInspector).Close -= lClose;
				Outlook._MailItem lMail = AInspector.CurrentItem as Outlook._MailItem;
				Outlook.MAPIFolder lFolder = lMail != null ? lMail.Parent as Outlook.MAPIFolder : null;
				if (InspectorClose != null) InspectorClose(this, AInspector, lFolder != null ? lFolder.Name : "");
			};
			((Outlook.InspectorEvents_10_Event)AInspector).Close += lClose;
			FUnhook.Add(() => ((Outlook.InspectorEvents_10_Event)AInspector).Close -= lClose);
		}
	}

	/// <summary>Word application events: DocumentBeforeSave, DocumentChange, DocumentOpen.</summary>
	public class ADXWordAppEvents : ADXAppEvents
	{
		public ADXWordAppEvents(IContainer AContainer) : base(AContainer) { }

		public event ADXHostBeforeSave_EventHandler DocumentBeforeSave;
		public event EventHandler DocumentChange;
		public event ADXHostActiveObject_EventHandler DocumentOpen;

		internal override void Connect(object AApplication)
		{
			Word.ApplicationEvents4_Event lApp = AApplication as Word.ApplicationEvents4_Event;
			if (lApp == null) return;
			Word.ApplicationEvents4_DocumentBeforeSaveEventHandler lSave = DoBeforeSave;
			Word.ApplicationEvents4_DocumentChangeEventHandler lChange = DoChange;
			Word.ApplicationEvents4_DocumentOpenEventHandler lOpen = DoOpen;
			lApp.DocumentBeforeSave += lSave;
			lApp.DocumentChange += lChange;
			lApp.DocumentOpen += lOpen;
			FUnhook.Add(() => { lApp.DocumentBeforeSave -= lSave; lApp.DocumentChange -= lChange; lApp.DocumentOpen -= lOpen; });
		}

		/// <summary>
		/// The stub ignores SaveAsUI and Cancel and passes only the document on, so the save always
		/// goes ahead.
		/// </summary>
		void DoBeforeSave(Word.Document Doc, ref bool SaveAsUI, ref bool Cancel)
		{
			if (DocumentBeforeSave != null) DocumentBeforeSave(this, new ADXHostBeforeSaveEventArgs(Doc));
		}

		void DoChange()
		{
			if (DocumentChange != null) DocumentChange(this, EventArgs.Empty);
		}

		void DoOpen(Word.Document Doc)
		{
			if (DocumentOpen != null) DocumentOpen(this, Doc);
		}
	}

	/// <summary>
	/// Events of one Outlook folder's items. ConnectTo hooks the folder's Items.ItemAdd to ProcessItemAdd. The in-memory Outlook
	/// raises no change/remove/move events, so the other Process* overrides are not called.
	/// </summary>
	public abstract class ADXOutlookItemsEvents : IDisposable
	{
		Outlook.Items FItems;

		protected ADXOutlookItemsEvents(ADXAddinModule module) { Module = module; }

		public ADXAddinModule Module { get; private set; }

		public void ConnectTo(object folder, bool eventClassReleasesComObject)
		{
			RemoveConnection();
			Outlook.MAPIFolder lFolder = folder as Outlook.MAPIFolder;
			if (lFolder == null) throw new ArgumentException("ConnectTo needs an Outlook folder.", "folder");
			FItems = lFolder.Items;
			FItems.ItemAdd += DoItemAdd;
		}

		public void RemoveConnection()
		{
			if (FItems != null) FItems.ItemAdd -= DoItemAdd;
			FItems = null;
		}

		public void Dispose() { RemoveConnection(); }

		void DoItemAdd(object Item) { ProcessItemAdd(Item); }

		public abstract void ProcessItemAdd(object item);
		public abstract void ProcessItemChange(object item);
		public abstract void ProcessItemRemove();
		public abstract void ProcessBeforeFolderMove(object moveTo, ADXCancelEventArgs e);
		public abstract void ProcessBeforeItemMove(object item, object moveTo, ADXCancelEventArgs e);
	}
}
