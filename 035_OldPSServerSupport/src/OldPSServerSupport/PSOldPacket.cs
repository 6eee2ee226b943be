using System;

using vmintrf;

using PSBase;
using PS3Intrf;

namespace OldPSServerSupport
{
    /// <summary>
    /// Перевод пакета старого драйвера в PSPacket.
    /// </summary>
    public static class PSOldPacket
    {
        /// <summary>
        /// Копирует поля в порядке пакета; поля с именами event_field, source_field и date_field
        /// (без учёта регистра) становятся полями номера события, источника и даты.
        /// </summary>
        public static PSPacket OldPacketToNew(INLBVMPacket packet, string event_field, string source_field, string date_field)
        {
            if (packet == null) throw new ArgumentNullException("packet");

            PSPacket res = new PSPacket();
            for (int i = 0; i < packet.FieldCount; i++)
            {
                string name = Convert.ToString(packet.get_FieldNames(i));
                PSFieldType type = PSFieldType.Normal;
                if (IsField(name, event_field))
                    type = PSFieldType.Event;
                else if (IsField(name, source_field))
                    type = PSFieldType.SourceID;
                else if (IsField(name, date_field))
                    type = PSFieldType.DateTime;
                res.Add(name, packet[i], type);
            }
            return res;
        }

        private static bool IsField(string name, string field)
        {
            return string.Equals(name, field, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
