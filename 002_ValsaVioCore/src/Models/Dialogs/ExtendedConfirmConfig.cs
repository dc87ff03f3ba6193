/*
 * Confirm dialog settings from Acr.UserDialogs, extended with a neutral button text and a callback
 * that takes a string.
 */
using System;
using Acr.UserDialogs;
using MvvmCross;

namespace ValsaVio.Core.Models.Dialogs
{
    [Preserve(AllMembers = true)]
    public class ExtendedConfirmConfig : ConfirmConfig
    {
        public string NeutralButtonText { get; set; } = null;

        public Action<string> OnExtendedAction { get; set; } = null;
    }
}
