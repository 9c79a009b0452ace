/*
 * Plain record of a signed-in user's ID, name, status and two permission byte arrays; its setters
 * raise no change notifications.
 */
using WahooORM;

namespace DravelorReportViewer.Model
{
    public class LoginUser : WahooRecord
    {
        public int      UserID              { get; set; }
        
        public string   UserName            { get; set; }
        
        public byte[]   Permissions         { get; set; }
        
        public byte[]   ReportPermissions   { get; set; }
        
        public int      LoginStatus         { get; set; }
    }

    
}
