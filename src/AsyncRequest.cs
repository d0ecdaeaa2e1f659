/*
 * Abstract base for the requests AsyncManager queues: a subclass starts its work in BeginCall,
 * stores the IAsyncResult in result, finishes in EndCall and raises Completed through OnComplete.
 */
using System;

public abstract class AsyncRequest {
	public IAsyncResult result;
	public Action Completed;

	public abstract void BeginCall();
	public abstract void EndCall(IAsyncResult ar);
	public abstract bool Compare(AsyncRequest ar);
	public abstract string ToString();

	protected AsyncRequest() {}

	protected void OnComplete() {
		if (Completed != null) {
			Completed();
		}
	}
}
