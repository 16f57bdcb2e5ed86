/*
 * Drives the Agent wrapper from outside: each test configures it, starts it, sends requests and
 * checks the answers that come back through its callback in the form "Agent <id>: <request>".
 * Settings may only change while the agent is stopped, and requests and Stop only work while it is
 * started. The answer lists are asserted right after Stop, with no further waiting.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Brarovo.NativeInterop.Tests
{
	public class AgentTests
	{
		private static readonly Guid Id = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");

		private static Agent StartAgent(Guid id, List<string> answers)
		{
			// Answers are added under a lock because they arrive on the agent's thread while the
			// test thread may be reading the list.
			Agent agent = new Agent { RootFolder = "root", AgentId = id, Callback = answer => { lock (answers) answers.Add(answer); } };
			agent.Start();
			return agent;
		}

		[Fact]
		public void RequestsComeBackInOrderThroughTheCallback()
		{
			List<string> answers = new List<string>();
			using (Agent agent = StartAgent(Id, answers))
			{
				agent.PutRequest("first");
				agent.PutRequest("second");
				agent.Stop();
			}
			Assert.Equal(new[] { "Agent " + Id + ": first", "Agent " + Id + ": second" }, answers);
		}

		[Fact]
		public void ACallbackSetWhileRunningTakesTheLaterAnswers()
		{
			List<string> before = new List<string>();
			List<string> after = new List<string>();
			using (Agent agent = StartAgent(Id, before))
			{
				agent.PutRequest("one");
				// Waits up to five seconds for "one" to be answered before the callback is
				// swapped, so that answer cannot land in the new list.
				SpinWait.SpinUntil(() => { lock (before) return before.Count == 1; }, 5000);
				agent.Callback = answer => after.Add(answer);
				agent.PutRequest("two");
				agent.Stop();
			}
			Assert.Equal(new[] { "Agent " + Id + ": one" }, before);
			Assert.Equal(new[] { "Agent " + Id + ": two" }, after);
		}

		[Fact]
		public void AStoppedAgentCanBeConfiguredAndStartedAgain()
		{
			List<string> answers = new List<string>();
			Guid second = Guid.NewGuid();
			using (Agent agent = StartAgent(Id, answers))
			{
				// After Stop the setters are accepted again, and the restarted run uses the new
				// id. Nothing was requested in the first run, so exactly one answer is expected.
				agent.Stop();
				agent.AgentId = second;
				agent.RootFolder = "other";
				agent.Start();
				agent.PutRequest("again");
				agent.Stop();
			}
			Assert.Equal(new[] { "Agent " + second + ": again" }, answers);
		}

		[Fact]
		public void SettingsAndRequestsCheckTheAgentState()
		{
			using (Agent agent = new Agent())
			{
				// Assert.Throws matches the exact type, so these calls must throw a plain
				// Exception with exactly these messages.
				Assert.Equal("Agent not started", Assert.Throws<Exception>(() => agent.PutRequest("x")).Message);
				Assert.Equal("Agent not started", Assert.Throws<Exception>(() => agent.Stop()).Message);
				agent.Start();
				Assert.Equal("Agent already started", Assert.Throws<Exception>(() => agent.RootFolder = "x").Message);
				Assert.Equal("Agent already started", Assert.Throws<Exception>(() => agent.AgentId = Id).Message);
				agent.Stop();
			}
		}

		[Fact]
		public unsafe void DisposeStopsAStartedAgentAndFreesItsBlocks()
		{
			Agent agent = StartAgent(Id, new List<string>());
			agent.Dispose();
			// Private fields are read by reflection. The pointer fields come back boxed as
			// System.Reflection.Pointer, which is why Pointer.Unbox is used.
			Assert.Null(Field(agent, "m_thread"));
			Assert.True(Pointer.Unbox(Field(agent, "m_pAgent")) == null);
			Assert.True(Pointer.Unbox(Field(agent, "m_pCallback")) == null);
			Assert.Equal("Agent not started", Assert.Throws<Exception>(() => agent.PutRequest("x")).Message);
		}

		private static object Field(Agent agent, string name)
		{
			return typeof(Agent).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(agent);
		}
	}
}
