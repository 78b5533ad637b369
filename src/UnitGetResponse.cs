/*
 * Declares an API response type that adds no members to AbstractApiResponse.
 */
using UnityEngine;

public class UnitGetResponse : AbstractApiResponse {
}
