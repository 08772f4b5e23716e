/*
 * Schedules a repeating Quartz job from a JSON parameter string. The constructor takes the default
 * scheduler and records the current time. Polling starts the scheduler and adds a PollingJob
 * trigger that begins at that recorded time.
 */
using System;
using Quartz;
using Quartz.Impl;
using Newtonsoft.Json;
using IxreNex.SATWebServices.Entities.Request;
using IxreNex.SATWebServices.Interfaces;
using IxreNex.SATWebServices.PoolingManager;

namespace IxreNex.SATWebServices.QueryProvider
{
	public class WSSATCFDI : IQueryServices
	{
		IScheduler _scheduler;
		DateTimeOffset _startDateTime;
		public WSSATCFDI()
		{
			_scheduler = StdSchedulerFactory.GetDefaultScheduler().Result;
			_startDateTime = new DateTimeOffset(DateTime.Now);
		}
		public void Polling(string parameters)
		{
			var dataParams = new { minutes = 0 };
			// For example {"minutes":5} gives a trigger that fires every 5 minutes, forever,
			// starting from construction time.
			var dataParam = JsonConvert.DeserializeAnonymousType(parameters, dataParams);
			_scheduler.Start().Wait();
			IJobDetail job = JobBuilder.Create<PollingJob>()
				.Build();
			ITrigger trigger = TriggerBuilder.Create().StartAt(_startDateTime).WithSimpleSchedule(t => t.WithIntervalInMinutes(dataParam.minutes).RepeatForever()).Build();
			_scheduler.ScheduleJob(job, trigger).Wait();
		}
		public RequestResponse Request(string parameters)
		{
			RequestResponse resp = new RequestResponse();

			return resp;
		}
	}
}
