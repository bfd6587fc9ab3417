/*
 * Carries one value of type T in a public Data field for event handlers.
 */
using System;
using System.Runtime.CompilerServices;


namespace TemplateObjet
{
	public class TemplateEventArgs<T> : EventArgs
	{
		public T Data;

		public TemplateEventArgs()
		{
		}

		public TemplateEventArgs(T Data)
		{
			this.Data = Data;
		}
	}
}
