/*
 * Names how often a task repeats, from daily to yearly, valued zero to three.
 */
namespace CalWidget
{
    public enum FrequenceOfTask
    {
        Daily=0,
        Weekly=1,
        Monthly=2,
        Yearly=3
    }
}
