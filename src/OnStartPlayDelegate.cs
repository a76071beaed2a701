/*
 * Callback for play start, receiving the server start time as DateTime.
 */
using UnityEngine;
using System;

public delegate void OnStartPlayDelegate (DateTime pServerStartTime);
