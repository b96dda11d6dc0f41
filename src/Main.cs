/// <summary>
/// Passes the arguments and SceneSetup.Build to Host.Player.Main; its result is the exit code.
/// </summary>
public static class Program
{
	static int Main( string[] args )
	{
		return Host.Player.Main( args, SceneSetup.Build );
	}
}
