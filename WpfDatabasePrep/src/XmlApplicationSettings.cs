/*
 * Holds three string settings, marks itself changed when any of them gets a new value, and stores
 * them as XML in a named file under the process's current directory. SaveAppSettings writes the
 * file only when a setter has raised the change flag. LoadAppSettings copies a deserialized
 * instance's values back without raising that flag.
 */
using System.IO;
using System.Windows;
using System.Xml.Serialization;
namespace WpfDatabasePrep;

/// <summary>
/// Used for XML serialization
/// </summary>
public class XmlApplicationSettings
{
    // local store for determining if settings changed
    private bool _appSettingsChanged;
    private readonly string _fileName = string.Empty;
    /// <summary>
    /// Read once at construction, so later changes to the current directory do not move the
    /// settings file.
    /// </summary>
    private readonly string _applicationPathLocation = 
        Environment.CurrentDirectory;

    private string _sqlDatabase = string.Empty;
    private string _productName = string.Empty;
    private string _sqlUser = string.Empty;

    public string DataBaseName
    {
        get => _sqlDatabase;
        set
        {

            // Assigning an equal value returns early, so it does not mark the settings as changed.
            if (value == _sqlDatabase)
            {
                return;
            }

            _sqlDatabase = value;
            _appSettingsChanged = true;
        }
    }
    public string ProductName
    {
        get => _productName;
        set
        {
            if (value == _productName)
            {
                return;
            }

            _productName = value;
            _appSettingsChanged = true;
        }
    }
    public string DataBaseUser
    {
        get => _sqlUser;
        set
        {
            if (value == _sqlUser)
            {
                return;
            }

            _sqlUser = value;
            _appSettingsChanged = true;
        }
    }
    public XmlApplicationSettings(string pFileName)
    {
        _fileName = pFileName;
    }
    /// <summary>
    /// A public parameterless constructor lets XmlSerializer create instances while deserializing.
    /// </summary>
    public XmlApplicationSettings(){}

    public bool SaveAppSettings()
    {

        // When nothing has changed this returns false without touching the disk.
        if (!_appSettingsChanged) return _appSettingsChanged;
        try
        {
            if (!Directory.Exists(_applicationPathLocation))
            {
                Directory.CreateDirectory(_applicationPathLocation);
            }

            var serializer = new XmlSerializer(typeof(XmlApplicationSettings));
            // Passing false overwrites any existing file instead of appending. The flag is not
            // cleared afterwards, so each later call writes the file again.
            using var sw = new StreamWriter(Path.Combine(_applicationPathLocation, _fileName), false);
			serializer.Serialize(sw, this);
        }
        catch (Exception e)
        {
            MessageBox.Show(e.Message);
        }

        // Exceptions are only shown to the user, so the result reports the change flag rather than
        // whether the write succeeded.
        return _appSettingsChanged;
    }

    public bool LoadAppSettings()
    {
        try
        {
            var serializer = new XmlSerializer(typeof(XmlApplicationSettings));
            var fileInformation = new FileInfo(Path.Combine(_applicationPathLocation, _fileName));
            // A missing file returns false without showing a message.
            if (!fileInformation.Exists) return false;

            using FileStream? reader = fileInformation.OpenRead();
            // The serializer fills the temporary instance through the public setters. Copying its
            // backing fields directly leaves this instance's change flag as it was.
            if (serializer.Deserialize(reader) is XmlApplicationSettings settings)
            {
                _sqlDatabase = settings._sqlDatabase;
                _sqlUser = settings._sqlUser;
                _productName = settings._productName;
            }

            return true;
        }
        catch (Exception e)
        {
            MessageBox.Show(e.Message);
        }

        return false;


    }

}
