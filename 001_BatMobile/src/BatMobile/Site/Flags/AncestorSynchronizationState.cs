using System;

namespace BatMobile.Site.Flags
{
    [Flags]
    public enum AncestorSynchronizationState
    {
        /// <summary>
        /// Zero value: HasFlag(UpToDate) is true for every value; compare with == instead.
        /// </summary>
        UpToDate= 0b0000, //À jour sur ce device
        ToBePulled=0b0001, //Doit être pullé
        ToBePushed=0b0010, //Doit être pushé
        New =0b0100, //Doit être pullé
        ToBePulledPushed = ToBePulled | ToBePushed,
        
    }
}
