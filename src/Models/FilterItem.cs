using Microsoft.Maui.Controls;
using System.Windows.Input;
using TorroRel.Helper;
using TorroRel.ViewModels;

namespace TorroRel.Models;

public class FilterItem : BaseViewModel
{
    public int Order { get; set; }
    public int ID { get; set; }
    public string Name { get; set; }
    public string LogoPath { get; set; }
    public int Sortierung { get; set; }

    bool _isSelected;
    /// <summary>
    /// true is the item in the filter is selected
    /// </summary>
    public bool isSelected
    {
        get { return _isSelected; }
        set
        {
            _isSelected = value;
            OnPropertyChanged("isSelected");
        }
    }

    public ICommand cmdClick => new Command(Click);

    public ICommand cmdDetails => new Command(async () => { await Messages.CustomError(Name); });
    private void Click()
    {

        // XOR: a name with neither text, or with both, toggles. A name with only "Tankkarte
        // LANTALOR" or only "Raiffeisen Card" stays fixed.
        if (Name.Contains("Tankkarte LANTALOR") ^ !Name.Contains("Raiffeisen Card"))
        {
            isSelected = !isSelected;
        }
    }

    public override string ToString() => Name;

}
