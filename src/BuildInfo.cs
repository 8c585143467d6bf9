/*
 * Static holder for two build identifiers fixed at compile time: a day number and a text
 * describing the build environment. Nothing in this class computes or changes them.
 */
namespace WorkParamConfigToolWPF {
public static class BuildInfo 
{
	/// <summary>
	/// Read-only static, set once when the class is first used.
	/// </summary>
	public static readonly int BuildNumberDay = 9823;
	/// <summary>
	/// Free-form description text; nothing in this class parses or checks it.
	/// </summary>
	public static readonly string BuildSystemString = @"welnodor GmbH, Dental CAD, Build System, Date: 2026-11-23-08:05:53, BuildDay: 9823, Type: generic-labdb-net10, Compiler: VC2026-64bit MSBuild: 18.6.3.22110 CL: 19.44.35222 CSC: 5.9.0-1.26523.112, DotNetVersion: 10.0, VSSolution: DentalDB/Kartei_V3.sln, VSConfiguration: ReleaseNET10|x64, BranchName: release3.3, Revisions: DentalDBStatTest.git@e4410473644e8c40636d94e47e37f598e9f1eec3 WpfFTP-libcurlnet.git@8b908e0944871fbc8a79acf927df1e01517cad9d buildscripts.git@64594153ee559fe587d6ae58086a7c97229dbdb7 dentalconfig.git@1978e59b308d94ee7036f9c813d3db845056790c dentalconfigcontrol.git@e19b8968811d5ed9e7afdce44b3895a1787f461b dentaldb.git@ecfa0a1d3eb1df0cf03384c91fcca712c6544bd5 dentalsharehelperlib.git@84c806373a10fc252fab3321bff2a7fc008aecca encryption.git@6d332985446c1d1dd77b9cd43d21502cff227f3f exocadlicenseclientcsharp.git@eb9719f8b130c515f65f43b17c3b5ac04cbc026f exocsclientwebportal.git@17dd2d04517c7ba5b1d5a7c8d1c3df0ba723a68c opensource.dll-licenses.git@06f24ceffcd5e9d47eb6e5a10a36e3f013577f04 packages.git@e4e38c0a516744b99740e2c32d21c56955765bc4 skins.git@091c8eb344d4329b5589923829db0f709c5e3286 snk.git@303194d10edf0f41a383d2db0ae9881645c2f66d themida.git@e1917ea8de6a9c87af720c96ed877a183b3f537f toolselectioncontrolbinaries.git@9c453135c3920cbbec79fa1439f991f6992c8012 wpfftp.git@cce77c7fdfbbbb1498389c5c68b0a1a2b54fd5f9 wpftoothselectioncontrolv2.git@4bbbe5e4d9fa9774e8bdcd50f4e178eac911b27f";
}
}
