using System.Runtime.CompilerServices;
using System.Timers;
using TorroRel.Controls;
using TorroRel.DataObjects;
using TorroRel.ViewModels;
using static System.Net.Mime.MediaTypeNames;

namespace TorroRel.Views;

public partial class Map : ContentView
{
}
