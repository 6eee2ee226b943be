/*
 * Turns the V20 SDK's fixed array of platform version entries into a list of
 * PlatformVersionInfoV20.
 */
using System.Collections.Generic;

namespace iVMS5200.Data
{
    public class GetPlatformVersionOutParam
    {
        public List<PlatformVersionInfoV20> platformVersionInfoV20List { get; set; }

        internal GetPlatformVersionOutParam FromStruct(CSDK_V20.GET_PLATFORM_VERSION_OUT_PARAM s_Info)
        {
            // A new list is made on every call, so the result is empty rather than null when the
            // first entry is already blank.
            this.platformVersionInfoV20List = new List<PlatformVersionInfoV20>();
            foreach (CSDK_V20.PLATFORM_VERSION_INFO_V20 item in s_Info.pPLATFORM_VERSION_INFO_V20)
            {
                // An empty version string marks the end, and later entries are skipped even if
                // they are filled.
                if ("" == item.strPlatfromVersion)
                {
                    break;
                }
                platformVersionInfoV20List.Add(new PlatformVersionInfoV20().FromStruct(item));
            }
            return this;
        }
    }
}
