/*
 * Maps one database violation plus the site card into the object GlobalSender serializes to JSON,
 * whose public property names become the JSON keys.
 */
using PSSDB;
using System;
using System.Security.Cryptography;

namespace ViolationSender.JsonEntities
{
    class GlobalViolation : IJGlobalData
    {
        /// <summary>
        /// 0 is the value named ViolationGlobal in JGlobalDataType.
        /// </summary>
        public int DataType => 0;

        public ObjectInfo ServerInfo { set; get; }

        public string ID { set; get; }
        public string PublicID { set; get; }
        public DateTime Date { set; get; }
        public DateTime? ProcessDate { set; get; }
        public int ViolationType { set; get; }
        public PSDBViolationState State { set; get; }
        public int CashNo { set; get; }
        public string CashierName { set; get; }
        public decimal Damage { set; get; }
        public decimal Scale { set; get; }
        public string Comment { set; get; }
        public string Staff { set; get; }
        public PSDBSourceType Source { set; get; }
        public CashSystemType CashSystem { set; get; }
        public int AnalysisTime { set; get; }

        /// <summary>
        /// Fills only ServerInfo, ID, Date, ViolationType, State, CashNo, CashierName, Comment and
        /// CashSystem; the other properties keep their default values in the JSON. ServerInfo is a
        /// struct, so each instance receives its own copy of the card.
        /// </summary>
        public void SetProperties(PSDBViolation dbViolation, ObjectInfo srvInfo)
        {
            this.ServerInfo = srvInfo;

            this.ID = dbViolation.ID.ToString("D");
            this.Date = dbViolation.Date;
            this.ViolationType = dbViolation.ViolationType.TypedKey;
            this.State = dbViolation.State;
            this.CashNo = dbViolation.CashNo;
            this.CashierName = dbViolation.CashierName;
            this.Comment = dbViolation.Comment;
            this.CashSystem = CashSystemType.SymeVan;
        }
    }

    public enum CashSystemType
    {
        SymeVan = 0,
        Trassir = 1
    }
}
