/*
 * Lists three request goals: Min, Average and Max, numbered 0 to 2.
 */
namespace Altalia.Signals;

public enum RequestGoal
{
    Min,
    Average,
    Max
}
