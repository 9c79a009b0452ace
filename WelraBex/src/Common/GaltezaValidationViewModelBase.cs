using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace WelraBex.Common;

/// <summary>
/// A view model whose properties carry data-annotation rules ([Required], [MinLength], ...):
/// each property is checked when it changes, and the errors are reported to the view through
/// INotifyDataErrorInfo. The rules may sit on the property or on the [ObservableProperty] field
/// behind it (the toolkit copies them to the property only for ObservableValidator types, which
/// this base, being a window view model, cannot be).
/// </summary>
public partial class GaltezaValidationViewModelBase : GaltezaBaseViewModel, INotifyDataErrorInfo
{
    private readonly Dictionary<string, List<string>> _errors = new();

    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

    public bool HasErrors => _errors.Count > 0;

    public IEnumerable GetErrors(string? propertyName)
    {
        if (string.IsNullOrEmpty(propertyName))
            return _errors.Values.SelectMany(e => e).ToList();

        return _errors.TryGetValue(propertyName, out var list) ? list : Array.Empty<string>();
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != nameof(HasErrors))
            ValidateProperty(e.PropertyName);
    }

    protected void ValidateProperty(string propertyName)
    {
        var rules = RulesFor(propertyName);
        if (rules.Count == 0)
            return;

        var property = GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
        if (property == null || property.GetIndexParameters().Length > 0)
            return;

        var value = property.GetValue(this);
        var context = new ValidationContext(this) { MemberName = propertyName };
        var messages = rules
                       .Select(rule => rule.GetValidationResult(value, context))
                       .Where(result => result != ValidationResult.Success)
                       .Select(result => result!.ErrorMessage ?? $"{propertyName} is not valid.")
                       .ToList();

        bool hadErrors = HasErrors;
        if (messages.Count > 0)
            _errors[propertyName] = messages;
        else if (!_errors.Remove(propertyName))
            return;

        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        if (hadErrors != HasErrors)
            base.OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasErrors)));
    }

    private List<ValidationAttribute> RulesFor(string propertyName)
    {
        var rules = new List<ValidationAttribute>();
        var property = GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
        if (property != null)
            rules.AddRange(property.GetCustomAttributes<ValidationAttribute>(true));

        // The field behind an [ObservableProperty]: _name or name for the property Name.
        string camel = char.ToLowerInvariant(propertyName[0]) + propertyName[1..];
        for (var type = GetType(); type != null && type != typeof(GaltezaValidationViewModelBase); type = type.BaseType)
        {
            var field = type.GetField("_" + camel, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                        ?? type.GetField(camel, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                rules.AddRange(field.GetCustomAttributes<ValidationAttribute>(true));
                break;
            }
        }

        return rules;
    }
}
