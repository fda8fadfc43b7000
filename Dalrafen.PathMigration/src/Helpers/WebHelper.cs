/*
 * Turns a Refit API response into either a status name or an exception, checking cases in a fixed
 * order. Success, 404, 401 and 403 return the HttpStatusCode name, such as 'NotFound'. A 429 or a
 * transport error throws RetryException with a 20 second delay, and other 4xx codes throw
 * BadRequestException. Serialization-type inner errors throw ApplicationException instead.
 */
using Dalrafen.PathMigration.Exceptions;
using Dalrafen.PathMigration.Models;
using Refit;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Dalrafen.PathMigration.Helpers
{
	public static class WebHelper
	{
		public static string checkResponse<T>(ApiResponse<T> response, string endpoint, HttpStatusCode[] acceptableCodes = null)
		{
			if (response.IsSuccessStatusCode)
			{
				return response.StatusCode.ToString();
			}

			if (response.StatusCode == HttpStatusCode.NotFound)
			{
				return response.StatusCode.ToString();
			}

			if (response.StatusCode == HttpStatusCode.Unauthorized)
			{
				Logger.WriteLine("Expired OAuth Token could not access project on Bim360/ACC");
				return response.StatusCode.ToString();
			}

			if(response.StatusCode == HttpStatusCode.Forbidden)
			{
				return response.StatusCode.ToString();
			}

			if(response.StatusCode == (HttpStatusCode)429)
			{
				throw new RetryException("We are calling too often...") { DelaySeconds = 20 };
			}

			if ((int)response.StatusCode >= 400 && (int)response.StatusCode <= 499)
			{
				throw new BadRequestException((int)response.StatusCode, response.Content?.ToString());
			}

			if (response.Error != null)
			{
				if (response.Error.InnerException is InvalidCastException
					|| response.Error.InnerException is FormatException
					|| response.Error.InnerException is MissingMethodException)
				{
					throw new ApplicationException("Developer Exception with serializing/deserializing?: " + response.Error.InnerException.Message,
						response.Error.InnerException);
				}

				throw new RetryException("Unable to communicate with host, trying again in a while") { DelaySeconds = 20 };
			}

			// Acceptable codes are consulted only for non-success codes outside 400 to 499 when
			// Error is null, such as a 503. Anything else ends in a generic exception naming the
			// endpoint and status, plus the content when present.
			if (acceptableCodes != null && acceptableCodes.Contains(response.StatusCode.Value))
			{
				return response.StatusCode.ToString();
			}

			string msgText = $"{endpoint} ({response.StatusCode.ToString()})";
			if(response.Content != null)
			{
				msgText = $"{msgText}: {response.Content}";
			}

			throw new Exception(msgText);
		}
	}
}
