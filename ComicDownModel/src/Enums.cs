/*
 * Small enumerations for sort direction, log category and item selection scope.
 */
namespace ComicDown.Model
{
    public enum Order
    {
        Desc = 0,
        Asc = 1
    }

    public enum LogType
    {
        Favourite = 0,
        Inform = 1
    }

    public enum SelectType
    {
        All,
        Marked,
        Common
    }
}
