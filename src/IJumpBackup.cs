/*
 * Two calls, Backup and LoadBackup, for implementers to save and restore.
 */
using UnityEngine;

public interface IJumpBackup
{
    void Backup ();
    void LoadBackup ();
}
