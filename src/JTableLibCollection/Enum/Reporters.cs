/*
 * Normal is 0, so it is the default; ReporterConnection also gives it for any other unit.
 */
namespace Beldevo.Year_2021_Rep.JTableLibCollection.Enum
{
    //填报单位的专项类型
    public enum Reporters
    {
        Normal,
        Special1_9
    }
}
