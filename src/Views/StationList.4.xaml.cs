using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.Maps;
using Mopups.Pages;
using Mopups.Services;
using Newtonsoft.Json;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using System.Text.Json;
using TorroRel.Classes;
using TorroRel.Services;
using static Android.Content.ClipData;

namespace TorroRel.Views;

public partial class StationList : PopupPage
{
    /// <summary>
    /// Private and sealed, so only StationList can use this type, and nothing can derive from it.
    /// </summary>
    private sealed class StationGroup
    {
        /// <summary>
        /// Although marked internal, this type is reachable only inside StationList because its
        /// enclosing class is private.
        /// </summary>
        internal sealed class StationEntry
        {
            public StationEntry()
            {
            }
        }
    }
}
