// Items events of a sent folder for Dalrinex: forwards ItemAdd to the module's BMDCSADXTools (like CyteLor's nested class).
namespace Dalrinex
{
    public class OutlookItemsEventsClass : AddinExpress.MSO.ADXOutlookItemsEvents
    {
        public OutlookItemsEventsClass(AddinExpress.MSO.ADXAddinModule module) : base(module)
        {
        }

        public override void ProcessItemAdd(object item)
        {
            if ((Module as BMDCSOutlookAddInsModule).lADXTools != null)
                (Module as BMDCSOutlookAddInsModule).lADXTools.OnSentFolderNewItem(item);
        }

        public override void ProcessItemChange(object item)
        {
            // do nothing
        }

        public override void ProcessItemRemove()
        {
            // do nothing
        }

        public override void ProcessBeforeFolderMove(object moveTo, AddinExpress.MSO.ADXCancelEventArgs e)
        {
            // do nothing
        }

        public override void ProcessBeforeItemMove(object item, object moveTo, AddinExpress.MSO.ADXCancelEventArgs e)
        {
            // do nothing
        }
    }
}
