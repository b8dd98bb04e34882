/*
 * Carries the details of a case, serialized under the XML type name RecentCaseInfo. Case name,
 * product and version are its own fields, while the investigator and description properties
 * forward to a nested InvestigatorInformation object. ToString prints name and product and then
 * appends the investigator block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using dorlafen.Interfaces.CaseDB;
using System.Xml.Serialization;

namespace dorlafen.Interfaces.CaseDB
{
    [Serializable]
    [XmlType("RecentCaseInfo")]
    public class CaseInfo
    {
        public int Version;
        public String CaseName = "";
        public String Product = "";
        [NonSerialized]
        public InvestigatorInformation InvestigatorInformation = new InvestigatorInformation();
        public string UsersPersonalInfo;
        /// <summary>
        /// Starts empty; only pairs added through AddPair or rebuilt by
        /// SerializableList.Deserialize are seen by its ContainsKey lookup.
        /// </summary>
        public SerializableList VfsDetected = new SerializableList();
        /// <summary>
        /// Left null until assigned.
        /// </summary>
        public List<String> OpenedTabs;

		public String InvestigatorName
		{
			get
			{
				return InvestigatorInformation.InvestigatorName;
			}
			set
			{
				InvestigatorInformation.InvestigatorName = value;
			}
		}
		public String CaseDescription
		{
			get
			{
				return InvestigatorInformation.CaseDescription;
			}
			set
			{
				InvestigatorInformation.CaseDescription = value;
			}
		}
		public String AgencyCompany
		{
			get
			{
				return InvestigatorInformation.AgencyCompany;
			}
			set
			{
				InvestigatorInformation.AgencyCompany = value;
			}
		}
		public String Address
		{
			get
			{
				return InvestigatorInformation.Address;
			}
			set
			{
				InvestigatorInformation.Address = value;
			}
		}
		public String Phone
		{
			get
			{
				return InvestigatorInformation.Phone;
			}
			set
			{
				InvestigatorInformation.Phone = value;
			}
		}
		public String Fax
		{
			get
			{
				return InvestigatorInformation.Fax;
			}
			set
			{
				InvestigatorInformation.Fax = value;
			}
		}
		public String Email
		{
			get
			{
				return InvestigatorInformation.Email;
			}
			set
			{
				InvestigatorInformation.Email = value;
			}
		}
		public String Comments
		{
			get
			{
				return InvestigatorInformation.Comments;
			}
			set
			{
				InvestigatorInformation.Comments = value;
			}
		}

        /// <summary>
        /// Output begins "\tName: X\r\n\tProduct: Y", and the investigator text opens with its own
        /// line break, so it follows on a new line.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("\tName: ");
            sb.Append(CaseName);
            sb.Append("\r\n\tProduct: ");
            sb.Append(Product);
                        
			sb.Append(InvestigatorInformation.ToString());
			return sb.ToString();
        }
    }
}
