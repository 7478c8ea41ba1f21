/*
 * Lists three result levels in declared order, so their underlying values are Hints 0, Warnings 1
 * and Errors 2.
 */
namespace DBChecker.ViewModels
{
    internal enum ResultLevel
    {
        Hints,
        Warnings,
        Errors
    }
}
