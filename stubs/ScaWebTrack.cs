// Stand-in for the ScaWebTrack COM type library of the ERP's session server: the declarations
// that Page calls, as an interop assembly would hold them. Nothing implements them here; Page
// reaches them only by COM activation, which Mono lacks, so its calls end in their catch.
namespace ScaWebTrack
{
	public interface IManager
	{
		object Heartbeat(string sid, string addr, string agent);
	}

	public interface ISession
	{
		object this[string name] {get;}
	}
}
