/*
 * Treats two members as the same when both are null, or when they share member kind and name and
 * one declaring type equals or derives from the other, so an override matches its base member.
 */
using System;
using System.Reflection;

namespace TORDENO.DataModel
{
    public static class ReflectionTools
    {
        public static bool MembersEquals(MemberInfo mi1, MemberInfo mi2)
        {
            if (mi1 == null && mi2 == null) return true;
            if (mi1 == null || mi2 == null) return false;
            return mi1.MemberType == mi2.MemberType
                && mi1.Name == mi2.Name
                && (mi1.DeclaringType.Equals(mi2.DeclaringType)
                    || mi1.DeclaringType.IsSubclassOf(mi2.DeclaringType)
                    || mi2.DeclaringType.IsSubclassOf(mi1.DeclaringType));
        }
    }
}
