/*
 * Names the three calendar views, day, week and month, with explicit values zero to two.
 */
namespace CalWidget
{
    public enum CalendarStyle
    {
        Day = 0,
        Week = 1,
        Month = 2
    }
    

}
