/*
 * Runs queued view-change tasks one at a time on a thread-pool worker. Before each run, the
 * pending queue is compacted: only the newest task of each CommandType survives, and update and
 * graph-update tasks are moved behind the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using static Altalia.Generator.Common.ApplicationLog;

namespace Altalia.Generator.Device
{
	public class TaskManager
	{		
		private Queue<ViewChangeTask> _queue;
		private bool _workerIdle;
		
		public TaskManager()
		{
			_queue = new Queue<ViewChangeTask>();
			_workerIdle = true;
		}
		
		public void AddTask(ViewChangeTask task)
		{
			lock(_queue)
			{								
				Console.WriteLine($"Add: {task.Type}");
				_queue.Enqueue(task);
			}
			if(_workerIdle)
			{
				_workerIdle = false;
				ThreadPool.QueueUserWorkItem(Work);
			}
		}
		private void Work(object state)
		{		
			while(true)
			{
				bool isNotNull = false;
				lock(_queue)
				{
					isNotNull = _queue != null;
				}
				if(!isNotNull)
					break;
					
				ViewChangeTask viewTask = null;
				
				lock(_queue)
				{
					// Keeps the last task of each type. For example, the queue [Upd1, X, Upd2]
					// drops Upd1 and leaves [X, Upd2].
					List<ViewChangeTask> tasks = _queue.ToArray().ToList();
					for(int i = 0; i < tasks.Count; i++)
					{
						for(int j = i+1; j < tasks.Count; j++)
						{
							if(tasks[i].Type == tasks[j].Type)
							{
								tasks.RemoveAt(i);
								i--;
								break;
							}
						}						
					}
					// Moves UpdCommand and GraphUpdCommand entries toward the end in their
					// existing order, so other commands run first.
					for(int i = 0, n = tasks.Count-1; i < n; i++)
					{
						if(tasks[i].Type == CommandType.UpdCommand || tasks[i].Type == CommandType.GraphUpdCommand)
						{
							ViewChangeTask t = tasks[i];
							tasks.RemoveAt(i);
							tasks.Add(t);
							i--;
							n--;
						}
					}
					_queue.Clear();
					foreach(ViewChangeTask t in tasks)
						_queue.Enqueue(t);
					viewTask = _queue.Dequeue();
				}
				
				if(viewTask!= null)
				{
					// Worker must be an unstarted Task, since Start is called on it here. Its
					// exceptions surface from Wait and are only printed.
					viewTask.Worker.Start();
					try
					{
						viewTask.Worker.Wait();
					}
					catch(Exception e)
					{
						Console.WriteLine(e.Message);
					}
					Console.WriteLine(viewTask.Type);
				}
				
				lock(_queue)
				{
					// The worker exits once the queue is empty; the next AddTask that finds the
					// worker idle starts a new one.
					_workerIdle = _queue.Count == 0;
					if(_workerIdle)
						return;
				}
			}			
			_workerIdle = true;
		}
	}
}
