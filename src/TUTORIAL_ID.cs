using UnityEngine;

/// <summary>
/// Each member has an explicit number, so moving members does not change their values, but
/// renumbering does.
/// </summary>
public enum TUTORIAL_ID
{
    BE_FIRST_TUTORIAL          = 10,
    BE_TUTORIAL_FIRST_DIE      = 11,
    BE_SECOND_TUTORIAL         = 20,
    TUTORIAL_MATCH_WINCOUNT_1    = 21,
    TUTORIAL_MATCH_WINCOUNT_2    = 31,
    TREASURE_BOX_TUTORIAL     = 40,
    TREASURE_BOX_OPEN         = 50,
    TUTORIAL_PROGRESS_EFFECT    = 61,
    TUTORIAL_MATCH_WINCOUNT_3    = 71,
    TUTORIAL_MATCH_WINCOUNT_4    = 81,
    SELECT_FREE_CHARACTER = 90,


    TUTORIAL_BE_COMBOMISS_NO_PAUSE         = 9998,
    TUTORIAL_BE_REVIVAL_NO_PAUSE         = 9999,
    //1레벨 만렙 튜토리얼
    FIRST_MAX_LEVEL_CHARACTER       = 10000,
    //처음으로 성공한 장식품 제작
    FIRST_CRAFT       = 20000,
    //첫 캐릭터 스탯 레벨 감소
    FIRST_LOSE_CHARACTER_STRENGTH    = 30000,
    //첫 만렙 캐릭터에 장착된 장신구 중 일부 감소
    FIRST_LOSE_MAXCHAR_ACCESSARY   = 30001,
    
    
    /// <summary>
    /// These V2 ids 12 to 19 fall between 11 and 20 in value even though they are declared last.
    /// </summary>
    TUTORIAL_V2_BE_FIRST_USE_SKILL           = 12,  // 1차 게임 진행중, 첫 스킬 사용 시 스킬 설명
    TUTORIAL_V2_BE_COMBO_10_FAIL             = 13,  // 1차 게임 진행 중 콤보 10 이상 끊겼을 시
    TUTORIAL_V2_BE_REVIVAL                   = 14,  // 1차 게임 진행 중 부활코인 소진 시
    TUTORIAL_V2_BE_CLEAR_1                   = 15,  // 1차 게임 종료 후 첫 클리어일시
    TUTORIAL_V2_BE_CLEAR_2                   = 16,  // 두번째 클리어 시
    TUTORIAL_V2_BE_CLEAR_3                   = 17,  // 세번째 클리어 시
    TUTORIAL_V2_BE_BOT_DIE                   = 18,  // 첫번째 봇 사망 시
    TUTORIAL_V2_BE_COMBO_10_FAIL_3RD         = 19,  // 3차플레이 중 콤보 유지 실패 시
    TUTORIAL_V3_BE_MISSION_CLEAR_10          = 9996,// 랭크전 출석 미션 완료 10회
    TUTORIAL_V3_BE_MISSION_CLEAR_20          = 9997,// 랭크전 출석 미션 완료 20회

}
