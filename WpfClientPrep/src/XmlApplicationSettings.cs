/*
 * Holds four string settings that are saved to and loaded from an XML file in the process's
 * current directory with XmlSerializer. Each property setter marks the object as changed only when
 * the value actually differs, and SaveAppSettings writes the file only when something has changed.
 * LoadAppSettings copies stored values straight into the fields, so loading does not count as a
 * change. Errors in either operation are shown in a message box instead of being thrown.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml.Serialization;

namespace WpfClientPrep
{
    public class XmlApplicationSettings
    {
        public XmlApplicationSettings(string pFileName) : this()
        {
            _fileName = pFileName;
        }

        private readonly string _fileName = string.Empty;
        /// <summary>
        /// This is captured once, when the object is constructed, so a later change of the current
        /// directory does not move the settings file.
        /// </summary>
        private readonly string _applicationPathLocation = Environment.CurrentDirectory;

        private bool _appSettingsChanged;
        private string _mSqlDatabase = string.Empty;
        private string _mSqlUser = string.Empty;
        private string _mProductName = string.Empty;
        private string _mAliasName = string.Empty;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; it leaves the file name
        /// empty.
        /// </summary>
        public XmlApplicationSettings()
        {
        }

        public string DataBaseName
        {
            get => _mSqlDatabase;
            set
            {
                if (value == _mSqlDatabase)
                {
                    return;
                }

                _mSqlDatabase = value;
                _appSettingsChanged = true;
            }
        }

        public string ProductName
        {
            get => _mProductName;
            set
            {
                if (value == _mProductName)
                {
                    return;
                }

                _mProductName = value;
                _appSettingsChanged = true;
            }
        }

        public string AliasName
        {
            get => _mAliasName;
            set
            {
                if (value == _mAliasName)
                {
                    return;
                }

                _mAliasName = value;
                _appSettingsChanged = true;
            }
        }

        public string DataBaseUser
        {
            get => _mSqlUser;
            set
            {
                if (value == _mSqlUser)
                {
                    return;
                }

                _mSqlUser = value;
                _appSettingsChanged = true;
            }
        }

        /// <summary>
        /// Returns whether changes were pending, not whether the write succeeded, so a failed write
        /// shows the message and still returns true. The changed flag is not cleared, so later
        /// calls write the file again, overwriting it each time.
        /// </summary>
        public bool SaveAppSettings()
        {
            if (_appSettingsChanged)
            {
                try
                {
                    Directory.CreateDirectory(_applicationPathLocation);
                    using (var writer = new StreamWriter(_applicationPathLocation + "\\" + _fileName, false))
                    {
                        var ser = new XmlSerializer(typeof(XmlApplicationSettings));
                        // XmlSerializer writes the public read/write properties, so the four
                        // settings become elements named after them.
                        ser.Serialize(writer, this);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

            return _appSettingsChanged;
        }

        public bool LoadAppSettings()
        {
            try
            {
                var ser = new XmlSerializer(typeof(XmlApplicationSettings));
                var settingsFile = new FileInfo(_applicationPathLocation + "\\" + _fileName);

                if (settingsFile.Exists)
                {
                    using (var fs = settingsFile.OpenRead())
                    {
                        // Deserialize builds a separate instance through the parameterless
                        // constructor and its property setters. Its fields are copied here instead
                        // of going through this object's setters, so _appSettingsChanged keeps its
                        // current value.
                        if (ser.Deserialize(fs) is XmlApplicationSettings objRef)
                        {
                            _mSqlDatabase = objRef._mSqlDatabase;
                            _mSqlUser = objRef._mSqlUser;
                            _mProductName = objRef._mProductName;
                            _mAliasName = objRef._mAliasName;
                        }

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            // Reached when the file does not exist or reading it failed.
            return false;
        }
    }
}
