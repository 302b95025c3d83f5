/*
 * Runs an updater executable from the application's base directory. CheckUpdate starts it hidden
 * with check-only arguments, blocks until it exits and stores the exit code as an UpdateCondition.
 * ExcuteUpdate acts only when that stored value is UpdateAvailable, so CheckUpdate must succeed
 * first. It then starts the updater with no arguments and quits the application. In both methods a
 * missing executable sets NotExistUpdator.
 */
using System;
using System.Diagnostics;
using System.IO;

using UnityEngine;
using Debug = UnityEngine.Debug;

public class UpdateCheck : SingletonBase<UpdateCheck>
{
    public static string _updatorName = "wyUpdate.exe";

    public enum UpdateCondition
    {
        NoUpdate,
        Error,
        UpdateAvailable,
        NotExistUpdator,
    }

    UpdateCondition _update;
    public UpdateCondition Update { get { return _update; } }

    public static string FullPath
    {
        get
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _updatorName);
        }
    }

    public void CheckUpdate()
    {
        if (!File.Exists(FullPath))
        {
            Debug.Log("Update file is missing.");
            _update = UpdateCondition.NotExistUpdator;
            return;
        }

        try
        {
            Process proc = new Process();
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.FileName = FullPath;
            proc.StartInfo.Arguments = "/quickcheck /justcheck /noerr";
            proc.EnableRaisingEvents = true;
            proc.Start();
            // Blocks the calling thread until the updater exits.
            proc.WaitForExit();

            int ec = proc.ExitCode;
            Debug.Log("ExitCode : " + ec);

            // The exit code maps to the enum by position: 0 NoUpdate, 1 Error, 2 UpdateAvailable,
            // 3 NotExistUpdator. If an exception is thrown, the previous value is kept.
            _update = (UpdateCondition)ec;
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    public void ExcuteUpdate()
    {
        if (!File.Exists(FullPath))
        {
            Debug.Log("Update file is missing.");
            _update = UpdateCondition.NotExistUpdator;
            return;
        }

        if (_update == UpdateCondition.UpdateAvailable)
        {
            try
            {
                Process proc = new Process();
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.FileName = FullPath;
                proc.EnableRaisingEvents = true;
                // The updater is not awaited. The application quits right after starting it.
                proc.Start();

                GUIMainBase.Instance.allowQuitting = true;
                Application.Quit();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}
