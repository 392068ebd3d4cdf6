/*
 * Button values are bit flags that combine into sets, e.g. YesNo is 20 = Yes 4 + No 16, and
 * Buttons masks all six buttons; icons are plain values.
 */
namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
    public enum MessageButton
    {
        None = 0,
        Cancel = 1,
        Ok = 2,
        CancelOk = 3,
        Yes = 4,
        YesToAll = 8,
        No = 0x10,
        NoToAll = 0x20,
        YesNo = 20,
        YesNoCancel = 21,
        YesNoAll = 60,
        YesNoAllCancel = 61,
        Buttons = 0x3F,
        RememberAnswer = 64,
        YesNoCancelAllToYes = 29
    }

    public enum MessageIcon
    {
        None = 0,
        Question = 1,
        Warning = 2,
        Error = 3,
    }
}
