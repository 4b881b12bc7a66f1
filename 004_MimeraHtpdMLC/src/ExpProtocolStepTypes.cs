/*
 * Flags enum of protocol step kinds. Each member holds one distinct bit, so values can be combined
 * with bitwise OR and tested with HasFlag.
 */
using System;

namespace Mimera.Htpd.MLC
{
    /// <summary>
    /// Types of experimental protocol steps.
    /// </summary>
    [Flags]
    public enum ExpProtocolStepTypes
    {
        None = 0,
        General = 1 << 0,
        Equilibration = 1 << 1,
        Loading = 1 << 2,
        Wash = 1 << 3,
        IntWash = 1 << 4,
        Elution = 1 << 5,
        Strip = 1 << 6,
        EqLoad = 1 << 7,
        EqLoadWash = 1 << 8,
        EqLoadWashElution = 1 << 9,
        EqLoadWashIntWashElution = 1 << 10
    }
}
