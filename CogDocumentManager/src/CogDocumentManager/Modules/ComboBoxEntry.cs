namespace CogDocumentManager.Modules;

/// <summary>
/// Позволяет перегружать текст в UI относительно объекта данных
/// </summary>
/// <param name="pdisplayString">Информация для отображения, в комбобоксе</param>
/// <param name="pDataItem">Загружаемый объект</param>
public class ComboBoxEntry(string pdisplayString, object pDataItem)
{
    /// <summary>
    /// Text shown in the combo box, which can differ from the data object's own text.
    /// </summary>
    public string DisplayString { get; set; } = pdisplayString;
    public object DataItem { get; set; } = pDataItem;
}
