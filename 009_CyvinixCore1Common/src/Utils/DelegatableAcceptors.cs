/*
 * Adapts delegates to the number, text and object acceptor interfaces. Each class explicitly
 * implements only the interface setter and passes every assigned value to the delegate it was
 * given at construction. Values can therefore be set only through the interface type.
 */
using System;

namespace Cyvinix.Core1.Common.Utils
{
	public class DelegatableNumberAcceptor : INumberAcceptor
	{
		readonly Action<double> onAcceptNumber;

		double INumberAcceptor.Number { set
			{
				// With a null delegate, every assignment throws a NullReferenceException.
				onAcceptNumber (value);	
			}
		}

		public DelegatableNumberAcceptor (Action<double> onAcceptNumber)
		{
			this.onAcceptNumber = onAcceptNumber;
		}
	}

	public class DelegatableTextAcceptor : ITextAcceptor
	{
		readonly Action<string> onAcceptText;

		string ITextAcceptor.Text { set
			{
				onAcceptText (value);	
			}
		}

		public DelegatableTextAcceptor (Action<string> onAcceptText)
		{
			this.onAcceptText = onAcceptText;
		}
	}
		
	public class DelegatableObjectAcceptor<T> : IObjectAcceptor<T>
	{
		readonly Action<T> onAcceptObject;

		T IObjectAcceptor<T>.Value { 
			set
			{
				onAcceptObject (value);	
			}
		}

		public DelegatableObjectAcceptor (Action<T> onAcceptObject)
		{
			this.onAcceptObject = onAcceptObject;
		}
	}
}
