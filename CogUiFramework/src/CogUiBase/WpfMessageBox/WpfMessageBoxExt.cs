/*
 * Flag enums add a suppress option to message box input and a do-not-show-again result bit.
 */
using System;
using System.Windows;

namespace CogUiFramework.CogUiBase.WpfMessageBox;

[Flags]
public enum MessageBoxOptionsExt
{
    ShowSuppressOption = 0x01000000,
}

[Flags]
public enum MessageBoxResultExt
{
    DoNotShowAgain = 0x00010000
}
