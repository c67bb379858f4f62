/*
 * An observable item that can be stored in SQLite under its ID primary key. Its shown icon
 * switches between an active and an inactive image file in the app data directory as isSelected
 * changes. Payment instances use a payment file prefix and all others use service.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Storage;
using SQLite;
using System.Windows.Input;
using TorroRel.Helper;

namespace TorroRel.Models;

public class BaseService : ObservableObject
{
    string _Path;
    bool _isSelected;

    public static Action? isClicked;

    [PrimaryKey] public int ID { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// Built from ID on each read. For a Payment with ID 3 this is AppDataDirectory/payment3.png,
    /// otherwise service3.png. Whether the file exists is not checked here.
    /// </summary>
    public string IconActive
    {
        get
        {
            if (this is Payment)
            {
                return System.IO.Path.Combine(FileSystem.AppDataDirectory, $"payment{ID}.png");
            }
            else
            {
                return System.IO.Path.Combine(FileSystem.AppDataDirectory, $"service{ID}.png");
            }

        }
    }

    /// <summary>
    /// Same rule as IconActive with a trailing d, for example service3d.png.
    /// </summary>
    public string IconInactive
    {
        get
        {
            if (this is Payment)
            {
                return System.IO.Path.Combine(FileSystem.AppDataDirectory, $"payment{ID}d.png");
            }
            else
            {
                return System.IO.Path.Combine(FileSystem.AppDataDirectory, $"service{ID}d.png");
            }

        }
    }

    public string IconPath 
    { 
        get 
        {
            return _Path;
        }
        set 
        { 
            _Path = value;
            OnPropertyChanged("IconPath");
        }
    }

    public int Order { get; set; }
    /// <summary>
    /// IconPath stays null until isSelected is first assigned. The setter sets IconPath before the
    /// backing field, so an IconPath listener still reads the previous isSelected value.
    /// </summary>
    public bool isSelected
    {
        get { return _isSelected; }
        set
        {
            if (value)
            {
                IconPath = IconActive;
            }
            else
            {
                IconPath = IconInactive;
            }
            _isSelected = value;
            OnPropertyChanged("isSelected");
        }
    }

    /// <summary>
    /// A new Command is created on each read; running it passes Name to Messages.CustomError.
    /// </summary>
    public ICommand cmdDetails => new Command(async () => { await Messages.CustomError(Name); });
    public override string ToString() => Name;
}
