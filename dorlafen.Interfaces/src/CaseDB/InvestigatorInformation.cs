/*
 * Holds the investigator and case contact fields, all starting as empty strings, and formats them
 * as one tab-indented line per field.
 */
using System;
using System.Linq;
using System.Text;

namespace dorlafen.Interfaces.CaseDB
{
    [Serializable]
    public class InvestigatorInformation
    {
        public String InvestigatorName = "";
        public String CaseDescription = "";
        public String AgencyCompany = "";
        public String Address = "";
        public String Phone = "";
        public String Fax = "";
        public String Email = "";
        public String Comments = "";

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("\r\n\tDescription: ");            
            // CRLF pairs become spaces so a multi-line description stays on one output line, e.g.
            // "a\r\nb" prints as "a b"; a lone \n is kept, and a null value throws.
            sb.Append(CaseDescription.Replace("\r\n", " "));
            sb.Append("\r\n\tInvestigator name: ");
            sb.Append(InvestigatorName);
            sb.Append("\r\n\tAgency/Company: ");
            sb.Append(AgencyCompany);
            sb.Append("\r\n\tAddress: ");
            sb.Append(Address);
            sb.Append("\r\n\tPhone: ");
            sb.Append(Phone);
            sb.Append("\r\n\tFax: ");
            sb.Append(Fax);
            sb.Append("\r\n\tEmail: ");
            sb.Append(Email);
            sb.Append("\r\n\tComments: ");
            // Same flattening as the description.
            sb.Append(Comments.Replace("\r\n", " "));
            return sb.ToString();
        }
    }
}
