/*
 * Wraps the balance item specs of one balance number, taken from JumpBalanceItemSpecTable, in
 * indexed JumpMapItemSpec entries. Nothing is loaded until Load is called, and each call rebuilds
 * aSpecs from scratch.
 */
using UnityEngine;

public class JumpMapItemSpec
{
  public int aIdx { get; internal set; }

  public JumpBalanceItemSpec aBalanceSpec { get; internal set; }

  public JumpMapItemSpec()
  {
  }
}

public class JumpMapItemSpecTable
{
  private static JumpMapItemSpecTable sInstance;

  public int aBalanceNo { get; private set; }
  public JumpMapItemSpec[] aSpecs { get; private set; }
  public int aLastSpecIdx { get; private set; }

  public JumpMapItemSpecTable()
  {
  }

  public void Load(int pBalanceNo)
  {
    this.aBalanceNo = pBalanceNo;
    this.aSpecs = null;

    JumpBalanceItemSpec[] lBalanceSpecs = JumpBalanceItemSpecTable.get.GetSpec(this.aBalanceNo);
    this.aSpecs = new JumpMapItemSpec[lBalanceSpecs.Length];
    for (int spec_idx = 0; spec_idx < lBalanceSpecs.Length; ++spec_idx)
    {
      JumpMapItemSpec lSpec = new JumpMapItemSpec();
      // aIdx matches the entry's position in both arrays.
      lSpec.aIdx = spec_idx;
      lSpec.aBalanceSpec = lBalanceSpecs[spec_idx];
      this.aSpecs[spec_idx] = lSpec;
    }

    // This is -1 when the balance has no item specs.
    this.aLastSpecIdx = this.aSpecs.Length - 1;
  }
}
