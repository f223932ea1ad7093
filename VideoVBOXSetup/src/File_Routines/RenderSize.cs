/*
 * Declares RenderSize, an internal enum: KeepOriginalSize 0, CreateThumbNail 1.
 */
using System.Windows;
using Melmevo.DataTypes;
using Melmevo.Core;

namespace VideoVBOXSetup.File_Routines
{
    enum RenderSize
    {
        KeepOriginalSize,
        CreateThumbNail
    }
}
