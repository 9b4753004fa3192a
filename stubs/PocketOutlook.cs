// Stand-in for the phone's Microsoft.WindowsMobile.PocketOutlook library: the members the
// program uses (see README).
using System;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class Appointment
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Subject { get; set; }
        public string Location { get; set; }
    }
}
