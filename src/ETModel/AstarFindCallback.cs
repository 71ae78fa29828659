/*
 * Callback type that receives a list of AstarNode objects as its only argument.
 */
using System.Collections.Generic;

namespace ETModel
{
    public delegate void AstarFindCallback(List<AstarNode> nodes);
}
