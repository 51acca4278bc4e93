// Stand-in for the ScaRTL2 COM type library of the ERP's session server: the declarations that
// Page calls, as an interop assembly would hold them. Nothing implements them here; Page reaches
// them only through a ScaWebTrack session (COM activation, which Mono lacks).
namespace ScaRTL2
{
	public enum EnumSessionEvents
	{
		cmOnShake,
		cmOnRelease
	}

	public enum EnumSessionCommandTypes
	{
		ctExecuteURL
	}

	public interface IMyInfo
	{
		object BOContext {get;}
		string Username {get;}
		string Password {get;}
		string LogonID {get;}
		int CompanyID {get;}
		int CompanyYear {get;}
		string CompanyCode {get;}
		string Language {get;}
		int LogonYear {get;}
		int LogonMonth {get;}
		int LogonDay {get;}
	}

	public interface ISessSyncCommands
	{
		bool Exists(string name);
		void Add(string name, EnumSessionEvents enmEvent, EnumSessionCommandTypes enmType, string url, object param);
	}
}
