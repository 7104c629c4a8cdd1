/*
 * Unzips and zips files on Android by calling the static unzip and zip methods of a Java class,
 * disposing the class handle after each call.
 */
using UnityEngine;

public class ZipUtil
{
	public static void Unzip(string zipFilePath, string location)
	{
		using (AndroidJavaClass zipper = new AndroidJavaClass("com.solravik.zipper"))
		{
			zipper.CallStatic("unzip", zipFilePath, location);
		}
	}

	public static void Zip(string zipFileName, params string[] files)
	{
		using (AndroidJavaClass zipper = new AndroidJavaClass("com.solravik.zipper"))
		{
			zipper.CallStatic("zip", zipFileName, files);
		}
	}
}
