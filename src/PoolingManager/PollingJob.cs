/*
 * Quartz job fired by the polling trigger; returns a completed task.
 */
using System.Threading.Tasks;
using Quartz;

namespace IxreNex.SATWebServices.PoolingManager
{
	public class PollingJob : IJob
	{
		public Task Execute(IJobExecutionContext context)
		{
			return Task.CompletedTask;
		}
	}
}
