/*
 * Implicit values are male 0, female 1 and temporary 2, so male is the default.
 */
namespace iVMS5200.Enum
{
    public enum enumGenderType
    {
        male,
        female,
        temporary
    }
}
