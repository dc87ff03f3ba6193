/*
 * A class-only attribute that carries one Prevent flag, fixed through its constructor; nothing
 * here reads it or acts on it.
 */
using System;
using MvvmCross;

namespace ValsaVio.UI.Views
{
    [Preserve(AllMembers = true)]
    [AttributeUsage(AttributeTargets.Class)]
    public class PreventMasterDetailPageGestureAttribute : Attribute
    {
        public bool Prevent { get; }

        public PreventMasterDetailPageGestureAttribute(bool prevent)
        {
            Prevent = prevent;
        }
    }
}
