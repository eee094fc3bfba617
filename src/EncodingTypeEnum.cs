/*
 * Two encoding choices numbered from 1, so 0 matches neither.
 */
namespace Custom.DemoSF
{
    public enum EncodingTypeEnum
    {
        Standard = 1,
        EstEurope = 2
    }
}
