/*
 * Pairs a work Task with the CommandType that TaskManager uses to drop superseded tasks and order
 * the rest.
 */
using Altalia.Generator.Views;
using System;
using System.Threading.Tasks;

namespace Altalia.Generator.Device
{
	public class ViewChangeTask
	{
		public Task Worker{get; private set;}
		public CommandType Type{get; private set;}
		public ViewChangeTask(Task worker, CommandType type)
		{
			Worker = worker;
			Type = type;
		}
	}
}
