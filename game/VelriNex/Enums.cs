namespace VelriNex
{
    // Columns of a tableProd row (App.chara).
    public enum CHARA_COLUMN
    {
        ID,
        NUM
    }

    // Columns of an item row (App.item); TIME is the boost length in seconds, SPEED the boost speed.
    public enum ITEM_CSV
    {
        ID,
        NAME,
        DESC,
        COST,
        NUM,
        LIMIT,
        TIME,
        SPEED
    }

    // Outer index of App.isAnnotation.
    public enum ANNOTATION_COLUMN
    {
        PROD,
        DAILYWORK,
        OMOIDE,
        STORY
    }

    public enum DAILYWORK_KIND
    {
        PROD
    }

    public enum OMOIDE_KIND
    {
        DAY
    }

    public enum STAGE
    {
        TUTORIAL = 1
    }

    // Columns of a levelDesign row; columns 5 to 7 (bubble intervals) and 9 are read by number.
    public enum LEVELDESIGN_CSV
    {
        ID,
        BOMBSPAN,
        CHASEDEALY,
        COST,
        REMOVE
    }

    // Columns of App.enemyLog; VALUE is the damage.
    public enum ENEMY_COLUMN
    {
        ID,
        STATUS,
        VALUE
    }
}
