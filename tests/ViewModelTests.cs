/*
 * Uses ViewModel only through its commands, SettingsList and Log, starting from the two built-in
 * cameras CameraFront and CameraRear. Adding builds the next camera from the last one, duplicating
 * copies the passed camera, and loading appends one camera per readable file. A missing selection
 * or a missing file writes a line to Log.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using MCDx7000_FactorySettingsEditor;
using MCDx7000_FactorySettingsEditor.View;
using Xunit;

public class ViewModelTests
{
    [Fact]
    public void StartsWithTwoCamerasAndAddsTheNextOne()
    {
        var vm = new ViewModel();
        Assert.Equal(new[] { "CameraFront", "CameraRear" }, vm.SettingsList.Select(s => s.Name));
        Assert.Equal(8882, vm.SettingsList[1].StreamingPort);

        vm.AddCamera.Execute(null);
        CameraSetting added = vm.SettingsList[2];
        Assert.Equal(IPAddress.Parse("192.168.0.76"), added.Ip);
        Assert.Equal(8884, added.StreamingPort);
        Assert.Equal("CameraRear_Copy", added.Name);

        added.DestionationIp = IPAddress.Parse("239.1.1.5");
        vm.AddCamera.Execute(null);
        Assert.Equal(IPAddress.Parse("239.1.1.77"), vm.SettingsList[3].DestionationIp);

        vm.DouplicateSelectedCamera.Execute(added);
        vm.AddCamera.Execute(null);
        // The file name of the camera at index 3 is taken, so this add gets that name with (1)
        // before .bin.
        Assert.Equal(Path.GetFileNameWithoutExtension(vm.SettingsList[3].FileName) + "(1).bin", vm.SettingsList[5].FileName);
    }

    [Fact]
    public void DuplicatesTheSelectedCameraOrLogsAHint()
    {
        var vm = new ViewModel();
        CameraSetting selected = vm.SettingsList[1];

        vm.DouplicateSelectedCamera.Execute(selected);
        Assert.Equal(3, vm.SettingsList.Count);
        Assert.Equal(selected.ToFactoryDefault(), vm.SettingsList[2].ToFactoryDefault());

        // A null selection adds no camera and writes a hint to Log.
        vm.DouplicateSelectedCamera.Execute(null);
        Assert.Equal(3, vm.SettingsList.Count);
        Assert.Contains("Please select a setting to duplicate first", vm.Log);
    }

    [Fact]
    public void LoadsFilesFromPathsAndLogsTheMissingOne()
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        var vm = new ViewModel();
        var written = new List<byte[]>();
        var paths = new List<string>();
        foreach (ushort port in new ushort[] { 9000, 9002 })
        {
            var camera = new CameraSetting { Name = "Cam" + port, StreamingPort = port };
            written.Add(camera.ToFactoryDefault());
            paths.Add(Path.Combine(folder, $"cam{port}.bin"));
            File.WriteAllBytes(paths.Last(), written.Last());
        }
        string missing = Path.Combine(folder, "missing.bin");
        paths.Add(missing);

        // Cameras from the paths are added in path order after the two defaults, and each FileName
        // keeps only the file name.
        vm.LoadSettings.Execute(paths);

        Assert.Equal(4, vm.SettingsList.Count);
        for (int i = 0; i < 2; i++)
        {
            Assert.Equal(Path.GetFileName(paths[i]), vm.SettingsList[2 + i].FileName);
            Assert.Equal(written[i], vm.SettingsList[2 + i].ToFactoryDefault());
        }
        // The missing path adds no camera, and Log reports it with its full path.
        Assert.Contains(vm.Log, line => line.StartsWith("Error loading file " + missing));
        Directory.Delete(folder, true);
    }
}
