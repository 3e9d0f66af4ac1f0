/*
 * Defines luminaire kinds and light directions, and the light direction values are distinct powers
 * of two.
 */
namespace Structure
{
    public enum LuminaireType
    {
        Simple = 0,
        SimpleWithModel = 1,
        SimpleLED = 2,
        SimpleWithModelLED = 3,
        Complex = 4
    }

    public enum LightDirection
    {
        Down = 1,
        Front = 2,
        Side = 4
    }

}
