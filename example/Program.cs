/*
 * Runs an Agent with a root folder, fixed id and console callback, sends two requests, stops it,
 * then prints the message of any exception thrown by a request sent after Stop.
 */
using System;
using Brarovo.NativeInterop;

internal static class Program
{
	private static void Main()
	{
		using (Agent agent = new Agent())
		{
			agent.RootFolder = AppDomain.CurrentDomain.BaseDirectory;
			agent.AgentId = new Guid("6f1c2d3e-4a5b-4c6d-8e9f-0a1b2c3d4e5f");
			agent.Callback = answer => Console.WriteLine("answer: " + answer);
			agent.Start();
			agent.PutRequest("status");
			agent.PutRequest("version");
			agent.Stop();
			try
			{
				agent.PutRequest("late");
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
		}
	}
}
