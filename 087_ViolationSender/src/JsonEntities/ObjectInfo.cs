/*
 * Site card fields copied from the active POS object; as a struct it is copied whenever assigned,
 * so each GlobalViolation keeps its own copy.
 */
using PSSDB;
using System.Security.Cryptography;
using ViolationSender;

namespace ViolationSender.JsonEntities
{
    public struct ObjectInfo
    {
        public string ID { set; get; }
        public string Name { set; get; }
        public string Distributor { set; get; }
        public string Region { set; get; }
        public string Division { set; get; }
        public string Cluster { set; get; }
        public string City { set; get; }
        public string Address { set; get; }
    }

}
