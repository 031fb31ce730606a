// Example: Example.exe API_URL USER PASSWORD "STATUS"
using System;
using Velvetia.Threeter;

public static class Example
{
    public static int Main(String[] args)
    {
        TwitterManager.ApiUrl = args[0];

        // TestLogin gives an empty string on success and an error text otherwise; the tests show
        // that it posts a test status and then restores the earlier credentials, so the
        // credentials are set again below.
        String error = TwitterManager.TestLogin(args[1], args[2]);
        if (error != String.Empty)
        {
            Console.WriteLine("Login failed: " + error);
            return 1;
        }

        TwitterManager.Username = args[1];
        TwitterManager.Password = args[2];
        String result = TwitterManager.UpdateStatus(args[3]);
        Console.WriteLine(result == String.Empty ? "Posted: " + args[3] : "Not posted: " + result);

        // Fills LoggedUserInfo with the profile of Username; if the lookup fails, the previous
        // profile stays.
        TwitterManager.UpdateLoggedUserInfo();
        TwitterManager.UserInfo user = TwitterManager.LoggedUserInfo;
        Console.WriteLine("Screen name: " + user.ScreenName);
        Console.WriteLine("Name: " + user.Name);
        Console.WriteLine("Location: " + user.Location);
        Console.WriteLine("Url: " + user.Url);
        Console.WriteLine("Profile image: " + user.ProfileImageUrl);
        return 0;
    }
}
