/*
 * Event parameters carrying a BaseObject list, which is also set as result.
 */
using System.Collections.Generic;


namespace Dranonor
{
	public class EventParamsDeployObjects : EventParams
	{
		public List<BaseObject> boList;
		public EventParamsDeployObjects(List<BaseObject> lst):base()
		{
			this.boList = lst;
			this.result = this.boList;
		}
	}
}
