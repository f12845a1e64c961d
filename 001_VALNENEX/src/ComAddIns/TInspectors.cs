using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;
using AddinExpress.MSO;
using System.ComponentModel.Design;

namespace VALNENEX.ComAddIns
{
  public delegate void OnDialogHandler(TBMDAddInsParamObj AGlobal_ParamObj, Microsoft.Office.Interop.Outlook._Application AOutlookApp,
                                     int AResult, Microsoft.Office.Interop.Outlook._MailItem AMailItem, bool AIsSendItem);
}
