/*
 * EWS trace listener that keeps the trace in memory: every Trace call and WriteLine appends a line
 * to LogText, which BMDEWSClient reads (and clears by setting it empty) for its debug log.
 */
namespace VALNENEX.TorsaRix {
    using Microsoft.Exchange.WebServices.Data;

    public class InMemoryListener : ITraceListener {
        private string FLogText = string.Empty;

        public string LogText {
            get { return this.FLogText; }
            set { this.FLogText = value; }
        }

        public void Trace(string ATraceType, string ATraceMessage) {
            this.WriteLine(ATraceType + ": " + ATraceMessage);
        }

        public void WriteLine(string AText) {
            this.FLogText += AText + "\r\n";
        }
    }
}
