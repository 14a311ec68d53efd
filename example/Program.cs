// The start: does Unity's part for the garage. Builds the scene and starts it, then turns each typed
// tap, one a line, into a call of the panel's public method with its one argument ("OnSelect 1",
// "PurchasePaint true"), and prints the screen after each. "close" and "open" switch the panel off
// and on; "never" answers the rate prompt with "don't ask again".
using System.Globalization;
using System.Reflection;
using UnityEngine;
using WelbeVel.Rateme;

GarageVehiclePanel panel = GarageScene.Build();
GarageScene.Print(panel.transform.parent.gameObject);
for (string line; (line = Console.ReadLine()) != null;)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }
    Console.WriteLine("> " + line);
    try
    {
        switch (words[0])
        {
            case "close":
            case "open":
                panel.gameObject.SetActive(words[0] == "open");
                break;
            case "never":
                RatemeHandler.Instance.DontAskAgain();
                break;
            default:
                MethodInfo method = typeof(GarageVehiclePanel).GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (method == null)
                {
                    Console.WriteLine("Unknown tap: " + words[0]);
                    continue;
                }
                object[] arguments = method.GetParameters().Select(parameter => words.Length > 1
                    ? Convert.ChangeType(words[1], parameter.ParameterType, CultureInfo.InvariantCulture) : parameter.DefaultValue).ToArray();
                method.Invoke(panel, BindingFlags.DoNotWrapExceptions, null, arguments, null);
                break;
        }
    }
    catch (Exception e)
    {
        // As Unity does, the error goes to the log and the game goes on
        Console.WriteLine(e.GetType().Name + ": " + e.Message);
    }
    MonoBehaviour.Frame();
    GarageScene.Print(panel.transform.parent.gameObject);
}
