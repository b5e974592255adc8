/*
 * Shows an action sheet of the given items and returns the string its popup yields, through a
 * lazily created shared instance. Each call builds a new ExtendedActionSheet. Instance uses
 * double-checked locking on _instanceLock with a volatile field, so the getter creates a single
 * instance even under concurrent first calls.
 */
using BatMobile.SDK.Controls;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Services
{
    /// <summary>
    /// Service qui affiche un ActionSheetPopup
    /// </summary>
    public class DisplayActionSheetService
    {
        static volatile DisplayActionSheetService _instance;
        static object _instanceLock = new object();

        public async Task<string> DisplayAlertAsync(IEnumerable<ActionSheetItem> items) => 
            await new ExtendedActionSheet(items).LaunchActionSheetAsync();

        public static DisplayActionSheetService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DisplayActionSheetService();
                        }
                    }
                }

                return _instance;
            }
        }
    }
}
