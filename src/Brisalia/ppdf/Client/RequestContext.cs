/*
 * Carries a session token and an account token as settable GUIDs.
 */
using System;
using Brisalia.ppdf.Contracts;

namespace Brisalia.ppdf.Client
{
  public class RequestContext
  {
    public Guid SessionToken { get; set; }
    public Guid AccountToken { get; set; }
  }
}
