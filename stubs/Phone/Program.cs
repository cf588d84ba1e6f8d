// The stand-in phone's console: starts the app, shows its screen whenever it falls idle, and
// takes the user's typed commands (and answers to alerts) line by line.
using Phone;

var host = PhoneHost.Start();
Console.WriteLine(Screen.Help);
Console.WriteLine(host.Show());
string line;
while (!host.Quit && (line = Console.ReadLine()) != null)
{
    try
    {
        host.Command(line);
    }
    catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is InvalidOperationException)
    {
        Console.WriteLine(ex.Message);
        continue;
    }
    if (!host.Quit)
        Console.WriteLine(host.Show());
}
