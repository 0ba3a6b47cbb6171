/*
 * Office applications and versions the code distinguishes, plus None for none.
 */
namespace CynoNo.Domain.Enums
{
    public enum ApplicationTypes
    {
        None,
        Word2010,
        Excel2010,
        PowerPoint2010,
        Word2007,
        Excel2007,
        PowerPoint2007
    }
}
