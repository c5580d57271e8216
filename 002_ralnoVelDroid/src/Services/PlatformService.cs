/*
 * Provides the Android side of the platform service: sending email through a send intent, running
 * an action once storage permissions are granted, creating native graphics, and file, folder and
 * region helpers. Email and file writing report failure by returning false instead of throwing.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using HockeyApp.Android.Utils;
using ralnoVel.Core.Interfaces;
using ralnoVel.Droid.HockeyApp;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ralnoVel.Droid.Services.PlatformService))]
namespace ralnoVel.Droid.Services
{
	public class PlatformService : IPlatformService
	{
		public bool TrySendEmail(string emailAddr, string title, string message)
		{
			var email = new Intent(Android.Content.Intent.ActionSend);
			email.PutExtra(Android.Content.Intent.ExtraEmail, new string[] { emailAddr });
			email.PutExtra(Android.Content.Intent.ExtraSubject, title);
			email.PutExtra(Android.Content.Intent.ExtraText, message);
			// The rfc822 type limits the apps offered to ones that handle email messages.
			email.SetType("message/rfc822");
			// Started from the application context, not an activity, so it needs a task of its own.
			email.SetFlags(ActivityFlags.NewTask);
			try
			{
				// If no app can handle the intent, StartActivity throws and the method returns
				// false.
				Android.App.Application.Context.StartActivity(email);
			}
			catch (System.Exception ex)
			{
				return false;
			}

			return true;
		}
		const int FILE_ID = 1001; 
		public void RunWhenHaveFilePermissions(System.Action a)
		{
			// Zero is Permission.Granted. The action runs at once only when both write and read
			// are already granted; otherwise a request is made and the action waits for the
			// result.
			if ((int)ContextCompat.CheckSelfPermission(BaseHockeyFormsActivity.ActivityContext, Android.Manifest.Permission.WriteExternalStorage) == 0
				&& (int)ContextCompat.CheckSelfPermission(BaseHockeyFormsActivity.ActivityContext, Android.Manifest.Permission.ReadExternalStorage) == 0)
			{
				a?.Invoke();
				return;
			}
			BaseHockeyFormsActivity.PermissionObject permissionObject = new BaseHockeyFormsActivity.PermissionObject();
			permissionObject.OnAllowed = async () =>
			{
				a?.Invoke();
			};
			// When permission is denied, the action is never run.
			permissionObject.OnDenied = async () =>
			{
			};
			permissionObject.Permission = new string[] { Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.ReadExternalStorage };
			permissionObject.Rationale = null;
			permissionObject.OnSuccess = null;
			permissionObject.OnFailure = null;
			permissionObject.RequestId = FILE_ID;

			BaseHockeyFormsActivity.RequestPermission(permissionObject);
		}
		public IGraphics NativeGraphics()
		{
			return new Renderers.AndroidGraphics(Core.BaseApp.ScreenMultiplier);
		}

		public bool TryWriteToFile(System.IO.Stream stream, string outputFullPath)
		{
			try
			{
				var output = System.IO.File.OpenWrite(outputFullPath);

				byte[] bytes = new byte[4096];
				int count;
				// Copies in 4096-byte blocks until Read returns 0 at the end of the stream; the
				// input stream is not closed here.
				while ((count = stream.Read(bytes, 0, bytes.Length)) > 0)
				{
					output.Write(bytes, 0, count);
				}
				output.Flush();
				output.Close();
				return true;
			}
			catch (System.Exception ex)
			{
			}
			// Reached only when opening, copying or closing threw an exception.
			return false;
		}

		public void DeleteFolder(string path)
		{
			var aDir = new Java.IO.File(path);
			if (!aDir.Exists()) return;
			// Get the files from it, delete them.
			string[] filenames = System.IO.Directory.GetFiles(path, "*");
			if (filenames.Length > 0)
			{
				for (int i = 0; i < filenames.Length; i++)
				{
					System.IO.File.Delete(filenames[i]);
				}
			}
			aDir.Delete();
		}

		public void CreateFolder(string path)
		{
			System.IO.Directory.CreateDirectory(path);
		}

		public string CreateTempFilePath(string folder)
		{
			var aDir = new Java.IO.File(folder);
			// CreateTempFile creates a file with a unique name that starts with temp and ends with
			// tmp. Deleting it right away leaves only an unused, unique path.
			var aFile = Java.IO.File.CreateTempFile("temp", "tmp", aDir);
			var tempPath = aFile.AbsolutePath;
			aFile.Delete();
			return tempPath;
		}

		public string GetCountryIso2Code()
		{
			var region = System.Globalization.RegionInfo.CurrentRegion;
			return region?.TwoLetterISORegionName;
		}
	}
}
