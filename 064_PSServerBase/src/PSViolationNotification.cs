/*
 * Packs a POS object and a batch of violations into a serializable notification. The object's ID,
 * name and address are copied into a POSObject struct, and the recipient arrays are stored as
 * given. It also builds a count per violation type and a total of the positive document sums.
 * Callers read those counts through GetViolationStatistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORDENO.DataModel;
using PSSDB;

namespace PSServerBase
{
    [Serializable]
    public struct POSObject
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
    }

    [Serializable]
    public sealed class PSViolationNotification
    {
        public POSObject POSObj { get; private set; }
        public string[] EMailRecipients { get; private set; }
        public string[] TelegramRecipients { get; private set; }
        public decimal Sum { get; private set; }
        public DateTime Date { get; private set; }

        public PSViolationNotification(PSDBPOSObject posObj, PSDBViolation[] violations,
            string[] eMailTo = null, string[] TelegramTo = null)
        {
            POSObj = new POSObject()
            {
                ID = posObj.ID,
                Name = posObj.Name,
                Address = posObj.Address
            };
            EMailRecipients = eMailTo;
            TelegramRecipients = TelegramTo;

            // Only a single violation supplies its own date; an empty batch or one with several
            // violations is stamped with the current time.
            if (violations.Count() == 1)
            {
                Date = violations[0].Date;
            }
            else
            {
                Date = DateTime.Now;
            }

            foreach (var x in violations)
            {
                var vt = x.ViolationType.TypedKey;
                if (dicViolations.ContainsKey(vt))
                {
                    // For example, violations of types 3, 3 and 5 give {3: 2, 5: 1}.
                    dicViolations[vt] += 1;
                }
                else
                {
                    dicViolations.Add(vt, 1);
                }

                // Zero or negative document totals are skipped, so they never lower Sum.
                if (x.DocumentTotal > 0M)
                {
                    Sum += x.DocumentTotal;
                }
            }
        }

        /// <summary>
        /// The field initializer runs before the constructor body, so the dictionary already exists
        /// when the loop fills it.
        /// </summary>
        private Dictionary<int, int> dicViolations = new Dictionary<int, int>(); // Ключ - тип нарушения, значение - количество.

        public Dictionary<int, int> GetViolationStatistics()
        {
            // Returns the live dictionary, so a caller's changes alter this notification's
            // statistics.
            return dicViolations;
        }
    }
}
