/*
 * Three validation outcomes: unsupported chip, unsupported capture, or supported.
 */
namespace Chip.AD9680.Helper
{
    enum JesdValidation
    {
        UnsupportedChip = 0,
        UnsupportedCapture = 1,
        Supported = 2,
    }
}
