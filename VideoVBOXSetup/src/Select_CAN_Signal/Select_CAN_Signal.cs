/*
 * Declares two plain enums without converters or descriptions, valued from 0: a two-member
 * confirmation type and a four-member result.
 */
using System.Windows;
using System.Windows.Controls;
using VideoVBOXSetup.File_Routines;
using Melmevo.DataTypes;
using Melmevo.Core;

namespace VideoVBOXSetup.Select_CAN_Signal
{
    public enum LoadDatabaseConfirmationTypes
    {
        Normal,
        Manual
    }

    public enum LoadDataBaseResult
    {
        ManualEdit,
        ChannelsAdded,
        Cancel,
        None
    }
}
