using System.Threading;

/*
 * Runs the context's preloadFiles off the main thread; when it is done, initState 2 lets
 * Context.Update go on with the start.
 */
public class ThreadedLoad
{
	private Context ctx;
	private string path;
	private Thread thread;

	public void setContext(Context ctx, string path) {
		this.ctx = ctx;
		this.path = path;
	}

	public void Start() {
		thread = new Thread(run);
		thread.IsBackground = true;
		thread.Start();
	}

	private void run() {
		ctx.preloadFiles(path);
		ctx.initState = 2f;
	}
}
