/*
 * Queues async requests and runs only the head at a time. Update, called each frame, polls the
 * head's result, ends the head, removes it and starts the next request.
 */
using System.Collections.Generic;
using UnityEngine;

public class AsyncManager {

	private static List<AsyncRequest> requests = new List<AsyncRequest>();

	public AsyncManager() {}

	public static void AddRequest(AsyncRequest request) {
		for (int i = 0; i < requests.Count; i++) {
			if (requests[i].Compare(request)) {
				// A duplicate is never queued; its Completed handlers are added to the matching
				// request already in the queue.
				requests[i].Completed += request.Completed;
				return;
			}
		}
		requests.Add(request);
		if (requests.Count == 1) {
			requests[0].BeginCall();
		}
	}

	public static void Update() {
		if (requests.Count > 0) {
			// BeginCall has to set result before the next Update, because the head's result is
			// read here.
			if (requests[0].result.IsCompleted) {
				requests[0].EndCall(requests[0].result);
				requests.RemoveAt(0);
				if (requests.Count > 0) {
					requests[0].BeginCall();
				}
			}
		}
	}
}
