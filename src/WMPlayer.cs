using System.Diagnostics;


/// <summary>
/// Plays audio by launching the external media player as a separate process.
/// </summary>
public class WMPlayer : SingletonBase<WMPlayer> {
	private Process _wmPlayerProcess;

	protected override void OnApplicationQuit ()
	{
		base.OnApplicationQuit ();
		
		StopExternalAudio();
	}
	
	
	/// <summary>
	/// Plaies the external audio.
	/// </summary>
	/// <param name='filePath'>
	/// File path.
	/// </param>
	public void PlayExternalAudio( string filePath ) {
		// Only one playback at a time: any earlier player is stopped before starting.
		StopExternalAudio();

		if( _wmPlayerProcess == null ) {
			_wmPlayerProcess = new Process();
			_wmPlayerProcess.StartInfo.FileName = "wmplayer.exe";
		}

		// An empty path only stops playback and starts nothing.
		if( string.IsNullOrEmpty( filePath ) == false ) {
			_wmPlayerProcess.StartInfo.Arguments = '"' + filePath + '"';
			_wmPlayerProcess.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
			_wmPlayerProcess.Start();
		}
	}
	
	
	public void StopExternalAudio() {
		// With no tracked process, every running player instance is killed; only a player is asked
		// whether it ended, as other processes may refuse. A process that exits mid-check raises
		// InvalidOperationException, which is logged and skipped.
		if( _wmPlayerProcess == null ) {
			Process[] processList = Process.GetProcesses();
			foreach( Process process in processList ) {
				try {
					if(  process.ProcessName == "wmplayer" && process.HasExited == false ) {
						process.Kill();
					}
				}
				catch ( System.InvalidOperationException ex ) {
					System.Console.WriteLine( ex );
				}
			}
		} 
		
		// _wmPlayerProcess 로 관리된 프로세스 종료
		if( _wmPlayerProcess != null && _wmPlayerProcess.HasExited == false ) {
			_wmPlayerProcess.Kill();
			// Cleared so the next play creates a fresh Process.
			_wmPlayerProcess = null;
		}
	}
}
