/*
 * Backs the main window with an editable list of camera settings, a short-lived message log, and
 * commands that add, clone, remove, load and save entries. Loading reads chosen or dropped .bin
 * files through CameraSetting.FromFactoryDefault and appends the results. Saving writes each
 * entry's ToFactoryDefault bytes into one picked folder under its FileName. Every outcome goes to
 * Log, and each log message is deleted four seconds after it is added, so the log shows only
 * recent status.
 */
using MCDx7000_FactorySettingsEditor.Command;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows;

namespace MCDx7000_FactorySettingsEditor.View
{
    class ViewModel : Model.ModelBase
    {

        /// <summary>
        /// Seeds two entries so the grid starts non-empty; the second is a clone of the first with
        /// its own name and streaming port 8882, and only then are the log and commands created.
        /// </summary>
        public ViewModel()
        {
            SettingsList = new ObservableCollection<CameraSetting>();

            CameraSetting camera = new CameraSetting();
            camera.Name = "CameraFront";
            SettingsList.Add(camera);

            CameraSetting copyCam = camera.Clone();

            copyCam.Name = "CameraRear";
            copyCam.StreamingPort = 8882;
            SettingsList.Add(copyCam);


            Log = new ObservableCollection<string>() ;
            // Subscribing before any message is added means every log entry gets its timed
            // removal.
            Log.CollectionChanged += Log_CollectionChanged;

            SaveSettings = new RelayCommand(SaveSettingsCommand);

            LoadSettings = new RelayCommand(LoadSettingsCommand);

            DouplicateSelectedCamera = new RelayCommand(DouplicateSelectedCameraCommand);

            AddCamera = new RelayCommand(AddCameraCommand);

            RemoveSelectedCamera = new RelayCommand(RemoveSelectedCameraCommand);
        }

        /// <summary>
        /// Each added message is removed after four seconds. Remove drops the first equal string,
        /// so with repeated texts the oldest copy goes first; the Remove events this raises fall
        /// through the Add check.
        /// </summary>
        private async void Log_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if(e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach(string item in e.NewItems)
                {
                    await Task.Delay(4000);
                    Log.Remove(item);
                }
            }
        }

        /// <summary>
        /// The argument is the command parameter, expected to be the selected CameraSetting;
        /// anything else, including null, only logs a hint.
        /// </summary>
        private void RemoveSelectedCameraCommand(object obj)
        {
            if (!(obj is CameraSetting settings))
            {
                Log.Add("Please select a setting to delete first");
                return;
            }
            MessageBoxResult result = MessageBox.Show($"Are you sure you want to remove \"{settings.FileName}\"?", "Confirm Deletion",
                                          MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                // The last remaining entry is never removed, so the list keeps at least one item;
                // this is checked only after the user has confirmed.
                if (SettingsList.Count > 1)
                {
                    SettingsList.Remove(settings);
                }
                else
                {
                    Log.Add("Cant remove last entry from list");
                }
            }
        }

        private void AddCameraCommand(object obj)
        {
            CameraSetting newSettings = new CameraSetting();

            //automatically adjust settings for a quick setup
            CameraSetting lastItem = SettingsList.Last();
            if (lastItem != null)
            {
                newSettings = lastItem.Clone();

                //automatically change IP Adress of the last camera by 1 
                newSettings.StreamingPort += 1;
                byte[] ipBytes = newSettings.Ip.GetAddressBytes();
                //for the IP: increment the last byte by one
                ipBytes[3]++;
                newSettings.Ip = new IPAddress(ipBytes);

                //a multicast destination takes over the last byte of the IP
                if(IsMulticast(newSettings.DestionationIp))
                {
                    byte[] multicastBytes = newSettings.DestionationIp.GetAddressBytes();
                    multicastBytes[3] = ipBytes[3];
                    newSettings.DestionationIp = new IPAddress(multicastBytes);
                }

                newSettings.StreamingPort += 1;
                newSettings.Name += "_Copy";

            }

            //check for duplicate file names
            int index = 1;

            // A file name that is taken gets a counter appended, e.g. "name(1)", then
            // "name(2)", until it is unique.
            string fileNameBase = Path.GetFileNameWithoutExtension(newSettings.FileName);
            // The comparison is exact and case-sensitive over the whole list, and the counter only
            // grows, so the loop ends at the first free name.
            while (SettingsList.Any(set => set.FileName == newSettings.FileName))
            {
                newSettings.FileName = $"{fileNameBase}({index})";
                index++;
            }
            SettingsList.Add(newSettings);
        }

        private bool IsMulticast(IPAddress address)
        {
            if (address.AddressFamily == AddressFamily.InterNetwork)
            {
                byte firstByte = address.GetAddressBytes()[0];
                return firstByte >= 224 && firstByte <= 239;
            }
            else if (address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                return address.IsIPv6Multicast;
            }

            return false;
        }

        /// <summary>
        /// Appends a clone of the passed setting without the address, port or name changes that
        /// AddCamera makes.
        /// </summary>
        private void DouplicateSelectedCameraCommand(object obj)
        {
            if (!(obj is CameraSetting settings))
            {
                Log.Add("Please select a setting to duplicate first");
                return;
            }

            SettingsList.Add(settings.Clone());
        }

        public System.Windows.Input.ICommand RemoveSelectedCamera
        {
            get;
            set;
        }
        public System.Windows.Input.ICommand AddCamera
        {
            get;
            set;
        }
        public System.Windows.Input.ICommand LoadSettings
        {
            get;
            set;
        }

        public System.Windows.Input.ICommand SaveSettings
        {
            get;
            set;
        }
        public System.Windows.Input.ICommand DouplicateSelectedCamera
        {
            get;
            set;
        }


        /// <summary>
        /// Returns the chosen paths, or an empty list when the dialog is cancelled, so callers can
        /// loop over the result without a null check.
        /// </summary>
        public static List<string> OpenBinFilesDialog()
        {
            //open the file dialog for binary files with multiselect
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog
            {
                Filter = "Binary Files (*.bin)|*.bin",
                Multiselect = true
            };
            openFileDialog.Title = "Select one or multiple files";

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return openFileDialog.FileNames.ToList<string>();
            }

            return new List<string>();
        }


        /// <summary>
        /// A List&lt;string&gt; argument comes from files dropped on the window; any other
        /// argument, such as none from a button, opens the file dialog instead.
        /// </summary>
        public void LoadSettingsCommand(object obj)
        {

            // Handle dialog or file paths based on the parameter
            List<string> fileNames = null;

            if (obj is List<string>)
            {
                fileNames = obj as List<string>;
            }
            else
            {
                fileNames = OpenBinFilesDialog();
            }

            //read the raw data, deserialize it and add it to the list in the view

            foreach (var fileName in fileNames)
            {

                // Each file has its own try block, so an unreadable or invalid file is logged and
                // the remaining files still load.
                try
                {
                    byte[] myFile = File.ReadAllBytes(fileName);
                    CameraSetting camSet = CameraSetting.FromFactoryDefault(myFile);

                    if (camSet != null)
                    {
                        // Only the bare name is kept, so a later save writes it into whichever
                        // folder the user picks, not back to its source directory.
                        camSet.FileName = Path.GetFileName(fileName);
                        SettingsList.Add(camSet);
                        Log.Add($"Successfully loaded file: {fileName}");
                    }
                    else
                    {
                        // A null result is turned into an exception so it is logged through the
                        // same catch as read errors.
                        throw(new Exception($"Could not open {Path.GetFileName(fileName)}"));
                    }

                }
                catch (Exception ex)
                {
                    Log.Add($"Error loading file {fileName}: {ex.Message}");
                }
            }

        }

        private void SaveSettingsCommand(object obj)
        {
            SaveFiles(SettingsList);
        }

        /// <summary>
        /// Writes every entry into one user-chosen folder; an existing file is overwritten only
        /// after a Yes for that file, otherwise it is skipped and logged.
        /// </summary>
        public void SaveFiles(ObservableCollection<CameraSetting> filesToSave)
        {

            // One try around the whole loop means an exception while writing one file stops all
            // files after it.
            try
            {
                using (CommonOpenFileDialog dialog = new CommonOpenFileDialog())
                {
                    dialog.IsFolderPicker = true;  // Enable folder picker
                    dialog.Title = "Select Folder to Save Files";
                    dialog.RestoreDirectory = true; // Remember last opened folder


                    if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                    {
                        string folderName = dialog.FileName;
                        foreach (CameraSetting settings in filesToSave)
                        {
                            string fileToSave = settings.FileName;
                            string filePath = System.IO.Path.Combine(folderName, fileToSave);

                            if (System.IO.File.Exists(filePath))
                            {
                                // Show a warning message box with Yes/No buttons
                                MessageBoxResult result = MessageBox.Show($"The file '{filePath}' already exists. Do you want to overwrite it?",
                                                                          "Confirm Overwrite", MessageBoxButton.YesNo, MessageBoxImage.Warning);

                                // If "Yes" is selected, write the file
                                if (result == MessageBoxResult.Yes)
                                {
                                    File.WriteAllBytes(filePath, settings.ToFactoryDefault());
                                    Log.Add($"Saved: {filePath}");
                                }
                                else
                                {
                                    Log.Add($"{filePath} was not overwritten.");
                                }
                            }
                            else
                            {
                                //there is no save file data yet, so no need to ask for overwrite
                                File.WriteAllBytes(filePath, settings.ToFactoryDefault());
                                Log.Add($"Saved: {filePath}");
                            }
                        }
                    }
                    else
                    {
                        Log.Add("No folder selected. Please select a folder first");
                    }
                }
            }
            catch (Exception ex)
            {
                // Formatting the exception itself logs its ToString output, type and stack trace
                // included, not just the message.
                Log.Add(string.Format("Error writing file, {0}", ex));
            }
        }

        /// <summary>
        /// Header text of the grid column last clicked, set by the main window's mouse-up handler;
        /// null when no column is current.
        /// </summary>
        private string SelectedColumnProperty;
        public string SelectedColumn
        {
            get => SelectedColumnProperty; set
            {
                SetField(ref SelectedColumnProperty, value);
            }
        }

        private ObservableCollection<string> LogProperty;

        public ObservableCollection<string> Log { get => LogProperty; set => SetField(ref LogProperty, value); }

        private ObservableCollection<CameraSetting> SettingsListProperty;
        public ObservableCollection<CameraSetting> SettingsList { get => SettingsListProperty; set => SetField(ref SettingsListProperty, value); }
    }

}
