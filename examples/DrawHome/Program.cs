using System;
using System.IO;

namespace DrawHomePlayer
{
    // Plays the Unity player for the design scene: builds the room, then runs typed commands from a script file or stdin.
    public static class Program
    {
        public static void Main(string[] args)
        {
            TextWriter stdout = Console.Out;
            Console.SetOut(TextWriter.Null);
            PlanController.LoadPlanName = GlobalClass.Setting("DRAWHOME_PLAN", "");
            PlanController.IsLoadPlan = PlanController.LoadPlanName != "";
            PlanController.LoadNetPlanPath = GlobalClass.Setting("DRAWHOME_NET_PLAN", "");
            stdout.Write(Commands.Start());
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            for (string line; (line = input.ReadLine()) != null;)
            {
                if (line.Trim() == "" || line.TrimStart().StartsWith("#")) continue;
                stdout.WriteLine("> " + line);
                stdout.Write(Commands.Run(line));
                stdout.Flush();
                if (line.Trim() == "quit") break;
            }
            Room.Server?.Stop();
        }
    }
}
